// Tests of GameManager: bootstrap, heartbeat, auth, entering the game and the server's pushes.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Reason = GameManager.ClientDisconnectReason;

public class GameManagerTests : GameTest
{
    // Raw operation codes 9010… only make the server push the event under test.
    public GameManagerTests() : base(@"{
        'Auth': [ { 'response': 0, 'params': { '1': [], '2': true, '3': false, '5': false, '6': 7, '7': '七区' } } ],
        'EnterGame': [ { 'response': 0, 'params': { '1': { '$oid': '65f000000000000000000001' }, '2': { '$byte': 1 }, '3': '张三', '4': 1001, '5': 7, '6': false, '7': true, '8': 12 } } ],
        'CreatePlayer': [ { 'response': 0, 'params': { '1': { '1': 2002, '2': '李四' } } } ],
        '9010': [ { 'event': 'SendSignal', 'params': { '1': '加载节点', '2': '人物界面' } } ],
        '9011': [ { 'sub': '打开浏览器', 'params': { '1': 'https://a.example/' } } ],
        '9012': [ { 'sub': '打开QQ群', 'params': { '1': '42' } } ],
        '9013': [ { 'sub': '重置断开原因', 'params': {} } ],
        '9014': [ { 'event': 'OpenMessagePop', 'params': { '1': '弹出' } } ],
        '9015': [ { 'event': 'OpenUiNode', 'params': { '1': '加载节点', '2': '道具', '3': {} } } ],
        '9016': [ { 'sub': 'Ui_打开视图', 'params': { '1': '加载节点', '2': '技能' } } ] }")
    {
    }

    private void Enter()
    {
        Connect();
        WaitFor(() => GameManager.GameStarted, "enter");
    }

    /// <summary>
    /// Makes the server push the reply scripted under code, which the constructor keys by raw
    /// operation number.
    /// </summary>
    private static void Push(short code) => NetworkFactory.SendOperationEvent(code);

    [Fact]
    public void Bootstrap_FrameRateNoSleepAndOneInstance()
    {
        var first = GameManager.Instance;
        // Both settings are spoiled first, so only the second GameManager's start can put back 25
        // fps and no sleep.
        Application.targetFrameRate = -1;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        var copy = new GameObject("GameManager 2").AddComponent<GameManager>();
        Assert.Equal((25, SleepTimeout.NeverSleep), (Application.targetFrameRate, Screen.sleepTimeout));
        Assert.Same(first, GameManager.Instance);
        // The copy is destroyed. UnityEngine.Object's == treats a destroyed object as null even
        // though the reference still exists.
        Assert.True(copy == null);
    }

    [Fact]
    public void Heartbeat_Every10sWithTimeScale_NoneWhilePaused()
    {
        Enter();
        // Entering sends one report first, and the beats are counted from there.
        WaitFor(() => Received("上报客户端状态").Any(), "enter report");
        var count = Received("上报客户端状态").Count;
        Time.timeScale = 2; // 5 s give 10 s of game time
        Seconds(5);
        WaitFor(() => Received("上报客户端状态").Count > count, "beat");
        // The timing lets one or two beats fall in the window.
        Assert.InRange(Received("上报客户端状态").Count, count + 1, count + 2);
        // Beats carry 2, while the entry report carries 1.
        Assert.Equal(new object[] { (byte)2 }, Received("上报客户端状态").Last());
        Run("pause");
        // A second's wait lets anything in flight arrive before counting. The 10 paused seconds
        // that follow must add no reports.
        Seconds(1);
        count = Received("上报客户端状态").Count;
        Seconds(10);
        Run("resume");
        Assert.Equal(count, Received("上报客户端状态").Count);
    }

    [Fact]
    public void Resume_TellsServerForeground()
    {
        Enter();
        // Entering sends one foreground notice, and a resume after a pause sends the second.
        WaitFor(() => Received("通知服务器游戏前台运行").Count == 1, "enter notice");
        Run("pause");
        Run("resume");
        WaitFor(() => Received("通知服务器游戏前台运行").Count == 2, "foreground");
    }

    [Fact]
    public void Auth_SendsThirteenValuesInOrder()
    {
        PlayerPrefs.SetInt("UserId", 1001);
        PlayerPrefs.SetString("Token", "token-alice");
        Connect();
        // Thirteen values in order: the user id and token from PlayerPrefs, then fixed numbers,
        // the OS, device id, orientation, model and channel.
        Assert.Equal(new object[] { 1001, "token-alice", 1, 60, 100, (byte)0, (byte)8, (byte)OsType.Android,
            SystemInfo.deviceUniqueIdentifier, (byte)DeviceOrientation.Portrait, SystemInfo.deviceModel, 1, "TapTap" },
            Received("Auth").Single());
    }

    [Fact]
    public void AuthOk_StoresServerFlagsAndEntersWithPlayer0()
    {
        // These are cleared first, so the values checked below can only come from the Auth reply:
        // 7 and 七区 from keys 6 and 7.
        GameManager.OriginalServerId = 0;
        GameManager.ServerName = GameManager.OriginalServerName = null;
        Connect();
        Assert.Equal(new object[] { 0 }, WaitReceived("EnterGame"));
        Assert.Equal((true, false, false), (GameManager.CanPay, GameManager.CanTrade, GameManager.GlobalServer));
        Assert.Equal((7, "七区", "七区"), (GameManager.OriginalServerId, GameManager.ServerName, GameManager.OriginalServerName));
    }

    [Fact]
    public void EnterOk_ShowsLevelAndHomeReportsAndToasts()
    {
        // A leftover reason that entering must clear back to 未知原因.
        GameManager.DisconnectReason = Reason.被其他人顶号;
        Enter();
        // Level 12 in the top bar comes from key 8, and the name and id come from keys 3 and 4.
        Assert.Equal(("成功进入游戏", 12), (Get<游戏登录视图>().网络状态, Get<顶部角色信息视图>().等级));
        Assert.Equal(("张三", 1001, 1), (GameManager.PlayerName, GameManager.PlayerId, PlayerPrefs.GetInt("GameManager")));
        Assert.Equal(Reason.未知原因, GameManager.DisconnectReason);
        Assert.True(Scene.Views["首页视图"].isVisible);
        Assert.False(Scene.Views["战斗视图"].isVisible);
        Assert.True(Logged("JavaManager.showToast(成功进入游戏, 1)"));
        Assert.Equal(new object[] { (byte)1 }, WaitReceived("上报客户端状态"));
        WaitReceived("通知服务器游戏前台运行");
    }

    [Fact]
    public void PendingAward_NoNodeLoaded()
    {
        // While a pending award is reported, neither home nor battle is opened. The flag is
        // static, hence the finally.
        JavaManager.TryGetPendingAward = true;
        try
        {
            Enter();
            Assert.False(Scene.Views["首页视图"].isVisible || Scene.Views["战斗视图"].isVisible);
        }
        finally
        {
            JavaManager.TryGetPendingAward = false;
        }
    }

    [Fact]
    public void CharacterCreated_EntersWithItsPlayerId()
    {
        Connect();
        WaitReceived("EnterGame");
        // CreatePlayer's reply carries the new player id 2002, which the second EnterGame must
        // use.
        NetworkFactory.SendOperation(OperationCode.CreatePlayer);
        WaitFor(() => Received("EnterGame").Count == 2, "second enter");
        Assert.Equal(new object[] { 2002 }, Received("EnterGame")[1]);
    }

    [Theory]
    [InlineData(9010, "人物界面视图")] // SendSignal
    [InlineData(9015, "道具视图")] // OpenUiNode
    [InlineData(9016, "技能视图")] // Ui_打开视图
    public void ServerOpensNode(short code, string view)
    {
        Connect();
        // Codes 9010, 9015 and 9016 push three event forms that each name a node, and that node's
        // view must become visible.
        Push(code);
        WaitFor(() => Scene.Views[view].isVisible, view);
    }

    [Theory]
    [InlineData(9011, "Application.OpenURL https://a.example/")]
    [InlineData(9014, "message pop is 弹出")]
    public void BrowserAndMessagePop(short code, string line)
    {
        Connect();
        Push(code);
        WaitFor(() => Logged(line), line);
    }

    [Fact]
    public void QQGroup_DeviceRefuses_ShowsTip()
    {
        Connect();
        // The device refuses the QQ group call with 42, so a tip appears whose message starts with
        // 未安装手机QQ.
        Push(9012);
        WaitFor(() => Scene.Views["小提示视图"].isVisible, "tip");
        Assert.True(Logged("AndroidJavaObject com.dalravan.game.qqgroup.QQGroupActivity.joinQQGroup(42)"));
        Assert.StartsWith("未安装手机QQ或者版本不支持", Get<小提示视图>().Message);
    }

    [Fact]
    public void ResetReason_SetsUnknown()
    {
        Enter();
        GameManager.DisconnectReason = Reason.进入跨服;
        // The 9013 push resets the reason set just before back to 未知原因.
        Push(9013);
        WaitFor(() => GameManager.DisconnectReason == Reason.未知原因, "reset");
    }

    [Fact]
    public void Logout_SendsLogout()
    {
        Connect();
        GameManager.Instance.Logout();
        // Logout carries no arguments.
        Assert.Empty(WaitReceived("Logout"));
    }

    [Fact]
    public void GoHome_FromLevel2_DisconnectsAndLoadsLobbyOnce()
    {
        Enter();
        // IsGoingHome and the reason are static, so they are set here to give the first GoHome a
        // known starting state.
        GameManager.IsGoingHome = false;
        GameManager.DisconnectReason = Reason.主动退出;
        SceneManager.LoadSceneAsync("Level2");
        GameManager.Instance.GoHome();
        // The first GoHome loads PortraitLevel1 and drops the connection.
        Assert.Equal("PortraitLevel1", SceneManager.GetActiveScene().name);
        WaitFor(() => NetworkFactory.StatusCode != StatusCode.Connect, "disconnect");
        SceneManager.LoadSceneAsync("Level2");
        // The second GoHome is made while IsGoingHome is left over from the first, and it must
        // keep Level2 active. The flag is then cleared for later tests.
        GameManager.Instance.GoHome();
        GameManager.IsGoingHome = false;
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
    }
}

public class GameManagerHomeTownTests : GameTest
{
    /// <summary>
    /// EnterGame's key 6 set to true makes entering open the battle node instead of the home one.
    /// </summary>
    public GameManagerHomeTownTests() : base("{ 'Auth': [ { 'response': 0 } ], 'EnterGame': [ { 'response': 0, 'params': { '6': true } } ] }")
    {
    }

    [Fact]
    public void HomeTown_LoadsBattleNode()
    {
        Connect();
        WaitFor(() => Scene.Views["战斗视图"].isVisible, "battle");
        Assert.False(Scene.Views["首页视图"].isVisible);
    }
}

// The server answers one request with several replies, so each test walks the error branches in order.
public class AuthErrorTests : GameTest
{
    /// <summary>
    /// Four Auth replies in turn: an old version, two AuthFailed replies with debug texts, and an
    /// unknown code 9.
    /// </summary>
    public AuthErrorTests() : base(@"{ 'Auth': [ { 'response': 'ErrorCode.VersionNotValid' },
        { 'response': 'ErrorCode.AuthFailed', 'debug': 'ban_user' }, { 'response': 'ErrorCode.AuthFailed', 'debug': '密码已过期' },
        { 'response': 9 } ] }")
    {
    }

    [Fact]
    public void AuthErrors_VersionBanDebugAndOtherCode_TipAndStop()
    {
        var tips = new List<string>();
        Get<小提示视图>().PropertyChanged += (_, _) => tips.Add(Get<小提示视图>().Message);
        Connect();
        // Six tips in all: one for the version, two for each AuthFailed (the generic one, then the
        // ban or debug text) and one for code 9.
        WaitFor(() => tips.Count == 6, "tips");
        Assert.StartsWith("客户端版本过低\n", tips[0]);
        Assert.Equal(new[] { "身份验证失败", "账号被禁用", "身份验证失败", "密码已过期", "认证失败,未知错误9" }, tips.Skip(1));
        Assert.Equal("认证失败", Get<游戏登录视图>().网络状态);
        Seconds(0.5f);
        // After the failures no EnterGame is sent, even half a second later.
        Assert.Empty(Received("EnterGame"));
    }
}

public class EnterGameErrorTests : GameTest
{
    /// <summary>
    /// Enter replies in turn: code 9 with a debug text, then NoPlayer, then CrossServerLogin naming
    /// server 9 and 跨服.
    /// </summary>
    public EnterGameErrorTests() : base(@"{ 'Auth': [ { 'response': 0 } ], 'EnterGame': [ { 'response': 9, 'debug': '维护中' },
        { 'response': 'ErrorCode.NoPlayer' }, { 'response': 'ErrorCode.CrossServerLogin', 'params': { '1': 9, '2': '跨服' } } ] }")
    {
    }

    [Fact]
    public void EnterErrors_FailureAndNoPlayerLog_CrossServerDisconnects()
    {
        Connect();
        WaitFor(() => NetworkFactory.StatusCode != StatusCode.Connect, "disconnect");
        // Only the first reply logs a 进入游戏失败 line. NoPlayer logs its own text, and the
        // cross-server reply disconnects.
        lock (Log) Assert.Single(Log, line => line.StartsWith("进入游戏失败"));
        Assert.True(Logged("进入游戏失败 : 维护中"));
        Assert.True(Logged("还未创建角色,引导创建"));
        Assert.False(GameManager.GameStarted);
        // The login status stays at the Auth success text. The cross-server reply sets the reason
        // and the original server id and name.
        Assert.Equal("身份验证成功", Get<游戏登录视图>().网络状态);
        Assert.Equal(Reason.进入跨服, GameManager.DisconnectReason);
        Assert.Equal((9, "跨服"), (GameManager.OriginalServerId, GameManager.OriginalServerName));
    }
}
