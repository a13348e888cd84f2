// Tests of 商店视图 + 商店详情视图, 排行视图, 羁绊视图 and 广告界面视图.
using System.Linq;
using Hope.Common.Meta.Model;
using UnityEngine;
using Xunit;

public class ShopTests : ScreenTest
{
    /// <summary>
    /// Each reply key is an op name, paired with the 'sub' and 'params' that come back. Rows carry
    /// quality values as named '$byte' enum members. No screen is passed to the base, so each test
    /// shows its own screen through Show.
    /// </summary>
    public ShopTests() : base(@"{
        '洪荒_商店商品列表': [ { 'sub': '洪荒_商店商品列表', 'params': { '1': [ { '0': 1, '3': '回春丹', '8': 100, '7': { '$byte': 'QualityTypeCode.绿' } } ] } } ],
        '洪荒_兑换商品': [ { 'sub': 'DetailList', 'params': { 'Id': 7, 'EventId': '回春丹', 'Message': '恢复生命', 'Gold': 100,
            'QualityTypeCode': { '$byte': 'QualityTypeCode.绿' }, 'Result': [ { '1': '生命', '2': '+500' } ] } } ],
        '排行榜_通天塔排行榜': [ { 'sub': '排行榜_通天塔排行榜', 'params': { 'LIST': [ { '1': 1, '2': 58, '3': '李四' } ] } } ],
        '洪荒_羁绊': [ { 'sub': '洪荒_羁绊列表', 'params': { '30': [
            { '1': { '$short': 1 }, '32': '羁绊', '33': '四象归一', '34': 1, '35': 2, '36': 4, '100': { '$byte': 'QualityTypeCode.红' } } ] } } ],
        'TotalPayList': [ { 'sub': 'TotalPayList', 'params': { 'Time': { '$date': '2025-12-31T23:59:59' }, 'Result': true,
            'ArrayList': [ { 'Id': 3, 'Name': '福利轮盘', 'Icon': 'wheel', 'Status': { '$byte': 'TotalPayItemStatus.可领取' } } ] } } ],
        'FuliLunniu': [ { 'sub': 'FuliLunniuShowAd', 'params': { 'ContentId': 'ad-wheel-1' } } ] }")
    {
    }

    /// <summary>
    /// The test runs "show " plus the view type's name. It then waits until the selected count is
    /// exactly 1. Every canned list here has one entry, so a count of 1 means the reply has been
    /// applied to the view.
    /// </summary>
    private void Show<T>(System.Func<T, int> count) where T : MonoBehaviour
    {
        Run("show " + typeof(T).Name);
        WaitFor(() => count(Get<T>()) == 1, typeof(T).Name);
    }

    /// <summary>
    /// The list must be filled before row 0 can be tapped. Open then waits for the popup to become
    /// visible.
    /// </summary>
    private void OpenShopDetail()
    {
        Show<商店视图>(v => v.ItemList.Count);
        Open("商店视图 ItemList 0 按钮", "商店详情视图");
    }

    [Fact]
    public void ShopList_ShowsGoodsAndRowAsksDetail()
    {
        Show<商店视图>(v => v.ItemList.Count);
        var row = Get<商店视图>().ItemList[0];
        // The 绿 quality in the list reply is expected to map to the game manager's 绿色颜色.
        Assert.Equal(("回春丹", 100, GameManager.Instance.绿色颜色), (row.名字, row.价格, row.颜色));
        Run("商店视图 ItemList 0 按钮");
        // The row tap sends 洪荒_兑换商品 with one argument. That argument is 1, the value the list
        // reply gives under key '0'.
        Assert.Equal(1, WaitReceived("洪荒_兑换商品").Single());
    }

    [Fact]
    public void ShopDetail_ShowsPopup()
    {
        OpenShopDetail();
        var d = Get<商店详情视图>();
        // Id 7 comes from the DetailList reply, not from the list row's 1.
        Assert.Equal(("回春丹", "恢复生命", 100, 7, GameManager.Instance.绿色颜色), (d.名字, d.描述, d.价格, d.Id, d.颜色));
        // Stats joins each row's name and value, so '生命' and '+500' become "生命+500".
        Assert.Equal("生命+500", Stats(d.属性列表));
    }

    [Fact]
    public void ShopBuy_SendsIdAndAmount_CloseHides()
    {
        OpenShopDetail();
        // The test taps 购买按钮1 through 购买按钮6 in order.
        for (var i = 1; i <= 6; i++) Run("商店详情视图 购买按钮" + i);
        WaitFor(() => Received("ResourceMallBuyMallItems").Count == 6, "six buys");
        // Each send's arguments are joined with commas. In tap order, this shows every buy carries
        // id 7 with amounts 1, 10, 100, 4, 5 and 6.
        Assert.Equal(new[] { "7,1", "7,10", "7,100", "7,4", "7,5", "7,6" }, Received("ResourceMallBuyMallItems").Select(a => string.Join(",", a)));
        Run("商店详情视图 关闭按钮");
        // The close button must hide the popup.
        Assert.False(Visible("商店详情视图"));
    }

    [Fact]
    public void Ranking_ShowsRankRows()
    {
        Show<排行视图>(v => v.ItemList.Count);
        var row = Get<排行视图>().ItemList[0];
        Assert.Equal((1, 58, "李四"), (row.名次, row.层数, row.名字));
    }

    [Fact]
    public void Bonds_ShowsRowsAndRowBubblesInDevelopment()
    {
        Show<羁绊视图>(v => v.ItemList.Count);
        var row = Get<羁绊视图>().ItemList[0];
        // The cast makes the first tuple element a short, so the expected tuple has the same type
        // as the actual one.
        Assert.Equal(((short)1, "羁绊", "四象归一", 1, 2, 4, QualityTypeCode.红), (row.Id, row.分类, row.名字, row.等级, row.拥有数量, row.升级需要数量, row.品质));
        Run("羁绊视图 ItemList 0 按钮");
        // The bubble text is "开发中" followed by the row's name.
        Assert.Equal("开发中四象归一", Get<冒泡消息视图>().ItemViewModel.Single().Content);
        // The first 洪荒_羁绊 send carries no arguments.
        Assert.Empty(Received("洪荒_羁绊")[0]);
    }

    [Fact]
    public void AdPanel_ShowsRewardsAndAdFreeDate_RowSendsId()
    {
        Show<广告界面视图>(v => v.ItemList.Count);
        var view = Get<广告界面视图>();
        var row = view.ItemList[0];
        Assert.Equal((3, "福利轮盘", "wheel", TotalPayItemStatus.可领取), (row.Id, row.Name, row.Icon, row.Status));
        // The reply's Time appears after a line break, in 年/月/日 then hour:minute:second form.
        Assert.Equal("免广告截止日期:\n2025年12月31日23:59:59", view.免广告特权说明);
        Run("广告界面视图 ItemList 0 按钮");
        // The row tap sends FuliLunniu with the row's Id of 3.
        Assert.Equal(3, WaitReceived("FuliLunniu").Single());
    }

    [Fact]
    public void AdPanel_ShowAdReplyCallsDeviceWithUserAndContent()
    {
        // The user id must be stored before the row tap. The FuliLunniu reply then leads to a
        // logged showAd call that pairs this id with the reply's ContentId.
        PlayerPrefs.SetInt("UserId", 1001);
        Show<广告界面视图>(v => v.ItemList.Count);
        Run("广告界面视图 ItemList 0 按钮");
        WaitFor(() => Logged("showAd(1001, ad-wheel-1)"), "showAd");
    }
}
