// Tests of the popups: 小提示视图, 冒泡消息视图, 提示框视图, 确认框视图, opened by server events and by calls.
using System.Linq;
using Xunit;

public class PopupTests : GameTest
{
    // Each popup's server event comes right after the Auth request.
    public PopupTests() : base(@"{ 'Auth': [
        { 'event': 'Message', 'params': { 'Message': '欢迎来到洪荒世界' } },
        { 'event': '提示操作', 'params': { '1': '离线收益' } },
        { 'event': '提示操作', 'params': { '1': '离线收益{2小时}' } },
        { 'event': '任意入侵成功', 'params': { 'TitleType': '签到', 'MESSAGE': '签到成功', 'ShowQQ': true } },
        { 'event': 'OpenConfirmPanel', 'params': { '1': '是否观看广告？', '2': '广告' } } ] }")
    {
        // Connect sends Auth, which triggers all five events, so each test starts with every popup
        // opened once by the server.
        Connect();
    }

    private bool Visible(string view) => Scene.Views[view].isVisible;

    [Fact]
    public void Tip_MessageEventAndCallsShowTheText()
    {
        // The Message event's 'Message' param becomes the tip text.
        WaitFor(() => Get<小提示视图>().Message == "欢迎来到洪荒世界" && Visible("小提示视图"), "tip");
        小提示视图.ShowTips("背包已满");
        Assert.Equal("背包已满", Get<小提示视图>().Message);
    }

    [Fact]
    public void Tip_AcceptHides()
    {
        WaitFor(() => Visible("小提示视图"), "tip");
        Get<小提示视图>().Accept();
        Assert.False(Visible("小提示视图"));
    }

    [Fact]
    public void Bubble_EventAndCallAddRowsAndRemoveDropsOne()
    {
        var rows = Get<冒泡消息视图>().ItemViewModel;
        // The two 提示操作 events each add a row with '1' as its content. The test waits for the
        // second row and then expects the first to be there too.
        WaitFor(() => rows.Any(r => r.Content == "离线收益{2小时}") && Visible("冒泡消息视图"), "bubble");
        Assert.Contains(rows, r => r.Content == "离线收益");
        // The arguments fill the format text, so "银币+{0}" with 500 gives "银币+500".
        冒泡消息视图.ShowMessage("银币+{0}", 500);
        var row = rows.Last();
        Assert.Equal("银币+500", row.Content);
        冒泡消息视图.Remove(row);
        Assert.DoesNotContain(row, rows);
    }

    [Fact]
    public void Bubble_ShowSetsSampleHeader()
    {
        Run("show 冒泡消息视图");
        var bubble = Get<冒泡消息视图>();
        // Showing the bubble view fills a fixed sample header that does not come from the server.
        Assert.Equal(("张三", 199, 999L, 99999L, 99999), (bubble.角色名, bubble.等级, bubble.经验, bubble.经验上限, bubble.元宝));
    }

    [Fact]
    public void Alert_EventAndShowFillTheBoxAndAcceptHides()
    {
        var alert = Get<提示框视图>();
        // 任意入侵成功 fills the alert: TitleType becomes Title, MESSAGE becomes Message, and ShowQQ is
        // copied as is.
        WaitFor(() => alert.Title == "签到" && Visible("提示框视图"), "alert");
        Assert.Equal(("签到成功", true), (alert.Message, alert.ShowQQ));
        alert.Show("公告", "维护");
        Assert.Equal(("公告", "维护"), (alert.Title, alert.Message));
        alert.AcceptCommand.Execute();
        Assert.False(Visible("提示框视图"));
    }

    [Fact]
    public void Confirm_ServerAnswerOrLocalAction_RefuseSendsFalseOnlyForServer()
    {
        var confirm = Get<确认框视图>();
        WaitFor(() => confirm.Title == "广告" && Visible("确认框视图"), "confirm");
        Assert.Equal("是否观看广告？", confirm.Message);
        Run("确认框视图 AcceptCommand");
        Assert.False(Visible("确认框视图"));
        // Accepting a confirm opened by the server answers with AcceptConfirmPanel true.
        Assert.Equal(new object[] { true }, WaitReceived("AcceptConfirmPanel"));

        var accepted = false;
        confirm.OpenConfirm("退出", "确定退出？", () => accepted = true);
        Run("确认框视图 AcceptCommand");
        Assert.True(accepted);
        confirm.OpenConfirm("退出", "确定退出？", () => accepted = true);
        Run("确认框视图 RefuseCommand");
        Assert.False(Visible("确认框视图"));
        // With a null action the answer goes to the server: refuse sends false and accept sends
        // true. That gives true, false, true in total.
        confirm.OpenConfirm("广告", "是否观看广告？", null);
        Run("确认框视图 RefuseCommand");
        confirm.OpenConfirm("广告", "是否观看广告？", null);
        Run("确认框视图 AcceptCommand");
        WaitFor(() => Received("AcceptConfirmPanel").Count >= 3, "refuse");
        Assert.Equal(new object[] { true, false, true }, Received("AcceptConfirmPanel").Select(a => a[0]));
    }
}
