// Tests of the top bar, character, home, activity and battle screens, over the game server stand-in.
using System.Linq;
using Xunit;

public class HomeTests : GameTest
{
    /// <summary>
    /// Each key is a request name the test server may receive, and its list gives the replies sent
    /// back, each naming a sub-operation and its params. The '$long' and '$short' wrappers set the
    /// numeric type the client receives, which is why the asserts below compare against long and
    /// short literals. 洪荒_获取自己的信息 gets two replies for one request.
    /// </summary>
    public HomeTests() : base(@"{
        'R_人物信息': [ { 'sub': 'GT_查询洪荒人物信息', 'params': { '2': 1001, '3': '张三', '5': 12, '6': { '$long': 3400 }, '7': { '$long': 10000 } } } ],
        'R_货币更新': [ { 'sub': 'GT_货币更新', 'params': { '1': { '$long': 125000 }, '3': { '$long': 5200 } } } ],
        'R_TAP_打开评论': [ { 'sub': 'GT_TAP_打开评论', 'params': {} } ],
        '洪荒_获取自己的信息': [ { 'sub': '洪荒_人物信息', 'params': { '3': '李四', '5': 8, '6': { '$long': 70 }, '7': { '$long': 900 } } },
                                 { 'sub': '货币_更新', 'params': { '1': { '$long': 300 }, '3': { '$long': 40 } } } ],
        '洪荒_获取人物属性': [ { 'sub': '洪荒_人物属性', 'params': { '1': [ { '1': '攻击', '2': '320' } ] } } ],
        'R_查询洪荒活动列表': [ { 'sub': 'GT_查询洪荒活动列表', 'params': { '1': [ { '0': { '$short': 7 }, '1': '副本', '3': '昆仑秘境', '11': 1, '12': 30 } ] } } ],
        'R_boss挑战_怪物ID': [ { 'sub': '洪荒_怪物列表', 'params': { '1': [ { '0': { '$short': 101 }, '1': '昆仑秘境', '3': '山魈', '4': 10 } ] } } ],
        'HonghuangAreaBattleStart': [ { 'sub': 'HonghuangAreaBattleActivation',
            'params': { 'Id': { '$short': 101 }, 'Monster': '山魈', 'EventId': '昆仑秘境', 'Level': 10, 'Result': true, 'Type': true } } ] }")
    {
        // Every test here starts connected: Connect returns only once Auth has reached the server,
        // so later requests have an open connection to answer on.
        Connect();
    }

    [Fact]
    public void TopBar_ShowAsksAndFillsInfoAndCurrencies()
    {
        var top = Get<顶部角色信息视图>();
        // The rename panel is opened before the show on purpose, because the final asserts expect
        // showing the view to close it again and to reset 新名字 to the received name.
        Run("顶部角色信息视图 改名按钮");
        Run("show 顶部角色信息视图");
        // The wait needs both values because they come from two separate replies: 张三 from '3' of
        // the R_人物信息 reply and 5200 from '3' of the R_货币更新 reply.
        WaitFor(() => top.角色名 == "张三" && top.元宝 == 5200, "top bar");
        // Traced from the replies: PlayerId 1001 comes from '2', 等级 12 from '5', 经验 3400 from '6'
        // and 经验上限 10000 from '7'. 银币 125000 comes from '1' of the currency reply.
        Assert.Equal((1001, 12, 3400L, 10000L, 125000L), (top.PlayerId, top.等级, top.经验, top.经验上限, top.银币));
        Assert.Equal("张三", top.新名字);
        Assert.False(top.显示改名界面);
    }

    [Fact]
    public void TopBar_RenamePanelAndRenameRequest()
    {
        Run("顶部角色信息视图 改名按钮");
        Assert.True(Get<顶部角色信息视图>().显示改名界面);
        Run("顶部角色信息视图 关闭改名按钮");
        Assert.False(Get<顶部角色信息视图>().显示改名界面);
        Run("顶部角色信息视图 新名字=王五");
        Run("顶部角色信息视图 确认改名按钮");
        // WaitReceived returns the last R_角色改名 arguments, and the request carries exactly one
        // argument, the typed 新名字.
        Assert.Equal(new object[] { "王五" }, WaitReceived("R_角色改名"));
    }

    [Fact]
    public void TopBar_RateAsksServerThenOpensReview()
    {
        Run("顶部角色信息视图 游戏打分按钮");
        // The review opens only after the GT_TAP_打开评论 reply to R_TAP_打开评论 comes back, so this wait
        // covers the full round trip. The opening is seen only as a log line.
        WaitFor(() => Logged("com.dalravan.game.JavaManager.openReview"), "review");
        Assert.Single(Received("R_TAP_打开评论"));
    }

    [Fact]
    public void Character_ShowFillsInfoStatsAndCurrencies()
    {
        var me = Get<人物界面视图>();
        Run("show 人物界面视图");
        // Waits for both the single attribute row and 元宝 40, so that the attribute reply and both
        // replies to 洪荒_获取自己的信息 have all been handled.
        WaitFor(() => me.人物属性列表.Count == 1 && me.元宝 == 40, "character");
        // 李四, 8, 70 and 900 come from '3', '5', '6' and '7' of 洪荒_人物信息, and 银币 300 comes from '1'
        // of 货币_更新.
        Assert.Equal(("李四", 8, 70L, 900L, 300L), (me.角色名, me.等级, me.经验, me.经验上限, me.银币));
        // Each attribute entry maps '1' to Name and '2' to GainValue, and both stay strings.
        Assert.Equal(("攻击", "320"), (me.人物属性列表[0].Name, me.人物属性列表[0].GainValue));
    }

    [Fact]
    public void Character_RenamePanelAndRenameRequest()
    {
        Run("人物界面视图 改名按钮");
        Assert.True(Get<人物界面视图>().显示改名界面);
        Run("人物界面视图 关闭改名按钮");
        Assert.False(Get<人物界面视图>().显示改名界面);
        Run("人物界面视图 新名字=王五");
        Run("人物界面视图 确认改名按钮");
        // The panel flow is the same as the top bar's, but this view sends its rename as "改名"
        // rather than R_角色改名.
        Assert.Equal(new object[] { "王五" }, WaitReceived("改名"));
    }

    [Fact]
    public void Home_ShowListsActivitiesThenAsksReportHalfSecondLater()
    {
        Run("show 首页视图");
        WaitFor(() => Get<首页视图>().活动列表.Count == 1, "activities");
        var row = Get<首页视图>().活动列表[0];
        // The row maps '0' (a short) to Id, '3' to 名字, '1' to 类型, and '11' and '12' to the level
        // range.
        Assert.Equal(((short)7, "昆仑秘境", "副本", 1, 30), (row.Id, row.名字, row.类型, row.最低等级, row.最高等级));
        // Seconds(0.3f) runs 8 frames (t = 0 to 0.28 in 0.04 steps), which is 0.32 simulated
        // seconds. Nothing is sent yet at that point, and after about 0.64 s R_打开战报 must have gone
        // out, which brackets a half-second delay.
        Seconds(0.3f);
        Assert.Empty(Received("R_打开战报"));
        Seconds(0.3f);
        WaitReceived("R_打开战报");
    }

    [Fact]
    public void ActivityRowOpensDungeonAndMonsterRowStartsBattle()
    {
        Run("show 首页视图");
        WaitFor(() => Get<首页视图>().活动列表.Count == 1, "activities");
        // The button shows 副本活动视图 at once, asserted before any wait, and sends the row's Id 7 in
        // R_boss挑战_怪物ID.
        Run("首页视图 活动列表 0 按钮");
        Assert.True(Scene.Views["副本活动视图"].isVisible);
        Assert.Equal(new object[] { (short)7 }, WaitReceived("R_boss挑战_怪物ID"));
        WaitFor(() => Get<副本活动视图>().ItemList.Count == 1, "monsters");
        var row = Get<副本活动视图>().ItemList[0];
        // The monster row maps '0' to Id, '3' to 名字, '1' to 分类 and '4' to 等级.
        Assert.Equal(((short)101, "山魈", "昆仑秘境", 10), (row.Id, row.名字, row.分类, row.等级));
        Run("副本活动视图 ItemList 0 按钮");
        Assert.True(Scene.Views["战斗视图"].isVisible);
        Assert.Equal(new object[] { (short)101 }, WaitReceived("洪荒_发起战斗"));
    }

    [Fact]
    public void PreparationFillsBattleScreenAndControlsSendMaster()
    {
        var battle = Get<战斗视图>();
        // The button sends HonghuangAreaBattleStart with short 0. The reply fills the screen by
        // named params: Id to MasterId, Monster, EventId, Level, Result to 挑战 and Type to 连续战斗中.
        Run("战斗视图 开始战斗按钮");
        WaitFor(() => battle.MasterId == 101, "preparation");
        Assert.Equal(("山魈", "昆仑秘境", 10, true, true), (battle.怪物名字, battle.副本名字, battle.怪物等级, battle.挑战, battle.连续战斗中));
        Assert.Equal(new object[] { (short)0 }, Received("HonghuangAreaBattleStart")[0]);
        // Each of the three buttons sends its own operation carrying the MasterId 101 that came
        // from the reply.
        foreach (var button in new[] { "停止战斗按钮", "签到按钮", "广告按钮" }) Run("战斗视图 " + button);
        foreach (var op in new[] { "HonghuangAreaBattleStop", "HonghuangAreaBattleSign", "HonghuangAreaBattleAdvertisement" })
            Assert.Equal(new object[] { (short)101 }, WaitReceived(op));
    }

    [Fact]
    public void NewBattle_ClearsListsAndAsksAreaOnlyWhileHomeVisible()
    {
        var battle = Get<战斗视图>();
        // OnBattleStart checks this UIView's visibility, so it must be the same object the scene
        // registers.
        Assert.Same(Scene.Views["首页视图"], Get<首页视图>().HomeView);
        battle.AddMessage("旧消息");
        // The home view is still hidden here, so this call only clears the message list.
        battle.OnBattleStart();
        Assert.Empty(battle.MessageList);
        Run("show 首页视图");
        battle.OnBattleStart();
        Assert.Equal(new object[] { (short)0 }, WaitReceived("HonghuangAreaBattleArea"));
        Assert.Single(Received("HonghuangAreaBattleArea"));
    }

    [Fact]
    public void AddMessage_AddsRowAndScrollsToBottom()
    {
        var battle = Get<战斗视图>();
        battle.AddMessage("第一行");
        Assert.Equal("第一行", battle.MessageList.Single().Message);
        // verticalNormalizedPosition is 1 right after AddMessage and becomes 0 (ScrollRect's
        // bottom) only after the next frame.
        Assert.Equal(1f, battle.MessageScrollView.verticalNormalizedPosition);
        Frames(1);
        Assert.Equal(0f, battle.MessageScrollView.verticalNormalizedPosition);
    }
}

/// <summary>
/// Replies of the wrong shape: a value of another type than the handler reads, a list reply without its list.
/// </summary>
public class HomeReplyRuleTests : GameTest
{
    /// <summary>
    /// Here Id is a plain 101, which arrives as an int rather than a short, and the activity reply
    /// carries no '1' list.
    /// </summary>
    public HomeReplyRuleTests() : base(@"{
        'HonghuangAreaBattleStart': [ { 'sub': 'HonghuangAreaBattleActivation', 'params': { 'Id': 101, 'Monster': '白猿' } } ],
        'R_查询洪荒活动列表': [ { 'sub': 'GT_查询洪荒活动列表', 'params': {} } ] }")
    {
        Connect();
    }

    [Fact]
    public void Preparation_IdAsIntNotShort_MasterIdStaysDefault()
    {
        // MasterId is preset to 5 so that the final assert shows the reply wrote 0 instead of
        // leaving the old value.
        Get<战斗视图>().MasterId = 5;
        Run("战斗视图 开始战斗按钮");
        WaitFor(() => Get<战斗视图>().怪物名字 == "白猿", "preparation");
        Assert.Equal(0, Get<战斗视图>().MasterId);
    }

    [Fact]
    public void ActivityList_ReplyWithoutList_ClearsTheRows()
    {
        // The stale row makes sure a reply without its list empties the rows rather than leaving
        // them untouched.
        Get<首页视图>().活动列表.Add(new 首页视图.ItemViewModel { 名字 = "旧活动" });
        Run("show 首页视图");
        WaitFor(() => Get<首页视图>().活动列表.Count == 0, "cleared");
    }
}
