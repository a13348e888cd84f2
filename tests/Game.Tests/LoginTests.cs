// Tests of the login screen 游戏登录视图: version, login info, start game, account and SMS login.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class LoginTests : GameTest
{
    /// <summary>
    /// Auth and EnterGame both answer with response 0, which these tests treat as success. There is
    /// no Connect here, so each test starts on the login screen with no connection.
    /// </summary>
    public LoginTests() : base("{ 'Auth': [ { 'response': 0 } ], 'EnterGame': [ { 'response': 0 } ] }")
    {
    }

    private 游戏登录视图 Login => Get<游戏登录视图>();

    private string Tip => Get<小提示视图>().Message;

    private void Tap(string command) => Run("游戏登录视图 " + command);

    [Fact]
    public void Setup_VersionFromCodeAndAsset()
    {
        // The version text joins the code version with GameManager.AssetNumber 1.
        WaitFor(() => Login.Version == "版本号:1.0.0（1）", "version");
        Assert.Equal(1, GameManager.AssetNumber);
        Assert.Equal("获取验证码", Login.验证码按钮文字);
    }

    [Fact]
    public void Show_LoadsLoginInfoAndConsent_ClearsState()
    {
        Assert.Equal(("未登录", false), (Login.Nickname, Login.IsLogin));
        PlayerPrefs.SetInt("UserId", 1001);
        PlayerPrefs.SetString("Nickname", "alice");
        PlayerPrefs.SetInt("同意隐私政策", 1);
        GameManager.GameStarted = true;
        Login.网络状态 = "旧状态";
        // The view is hidden first so that the show runs again, rereading the prefs and clearing
        // 网络状态 and GameManager.GameStarted.
        Scene.Views["游戏登录视图"].Hide();
        Run("show 游戏登录视图");
        Assert.Equal(("alice", true, true, ""), (Login.Nickname, Login.IsLogin, Login.同意隐私政策, Login.网络状态));
        Assert.False(GameManager.GameStarted);
    }

    [Fact]
    public void StartGame_ConsentLoginAgeThenConnect_StatusFollows()
    {
        // Start game checks consent first, then a login (thirdLogin when there is no UserId), then
        // an age check (fcm with the UserId) while china_ok is unset. None of these steps
        // connects, so no Auth arrives.
        Tap("开始游戏按钮");
        Assert.Equal("需要阅读并接受隐私政策", Tip);
        Tap("同意隐私政策=True");
        Tap("开始游戏按钮");
        Frames();
        Assert.True(Logged("JavaManager.thirdLogin(TapTap)"));
        PlayerPrefs.SetInt("UserId", 1001);
        Tap("开始游戏按钮");
        Frames();
        Assert.True(Logged("JavaManager.fcm(, 1001)"));
        Assert.Empty(Received("Auth"));

        var statuses = new List<string>();
        Login.PropertyChanged += (_, e) => { if (e.PropertyName == "网络状态") statuses.Add(Login.网络状态); };
        // With china_ok set and a server address in server_url, the button connects. server_id
        // holds the port.
        PlayerPrefs.SetInt("china_ok", 1);
        PlayerPrefs.SetString("server_url", "127.0.0.1");
        PlayerPrefs.SetString("server_id", Server.Port.ToString());
        Tap("开始游戏按钮");
        WaitFor(() => Login.网络状态 == "成功进入游戏", "enter");
        Assert.Equal(1001, WaitReceived("Auth")[0]);
        // The status handler records every change of 网络状态, so this checks both their order and
        // that there are exactly four.
        Assert.Equal(new[] { "正在连接服务器", "成功建立连接", "身份验证成功", "成功进入游戏" }, statuses);
    }

    [Fact]
    public void AccountLogin_StoresProfileAndConnectsWithToken()
    {
        Tap("账号=alice");
        Tap("密码=secret");
        Tap("立即登录按钮");
        var auth = WaitReceived("Auth");
        // Auth carries the account's id and its token.
        Assert.Equal((1001, "token-alice"), ((int)auth[0], (string)auth[1]));
        Assert.Equal(("alice", "127.0.0.1"), (PlayerPrefs.GetString("Nickname"), PlayerPrefs.GetString("server_url")));
        Assert.True(Login.IsLogin && Login.同意隐私政策);
    }

    [Fact]
    public void AccountLogin_ProfileRefused_LeavesAgeUnverified()
    {
        ((JObject)Data["accounts"][0]).Remove("token");
        // With the token removed from the account data, the profile read fails. UserId is still
        // saved as 1001, but IsChinaVerify stays false.
        Tap("账号=alice");
        Tap("密码=secret");
        Tap("立即登录按钮");
        WaitFor(() => Tip == "读取用户信息失败", "profile refused");
        Assert.Equal((1001, false), (PlayerPrefs.GetInt("UserId"), 游戏登录视图.IsChinaVerify));
    }

    [Fact]
    public void SmsCode_CountsDownAndConfirmsSending()
    {
        Tap("手机号码=13800000000");
        Tap("发送验证码按钮");
        // The countdown label reads 59 right after the tap, before any reply arrives.
        Assert.Equal("59秒后重发", Login.验证码按钮文字);
        WaitFor(() => Tip == "验证码发送成功，请查收。", "sent");
    }

    [Fact]
    public void SmsLogin_VerifiesCodeAndConnects()
    {
        Tap("手机号码=13800000000");
        Tap("验证码=123456");
        Tap("确认验证码按钮");
        Assert.Equal(1001, WaitReceived("Auth")[0]);
        // SMS login saves the account token in the "Token" pref.
        Assert.Equal("token-alice", PlayerPrefs.GetString("Token"));
    }

    [Fact]
    public void AccountPage_OpensWhenLoggedOut_BackCloses_LoggedInTips()
    {
        Tap("账号登录按钮");
        Assert.True(Login.显示账号登录页面);
        Tap("返回首页按钮");
        Assert.False(Login.显示账号登录页面);
        PlayerPrefs.SetInt("UserId", 1001);
        Tap("账号登录按钮");
        // When a UserId is saved, the account button only shows a tip and keeps the page closed.
        Assert.Equal(("请点击开始游戏", false), (Tip, Login.显示账号登录页面));
    }

    [Fact]
    public void LogoutButton_ClearsPrefsAndInfo()
    {
        PlayerPrefs.SetInt("UserId", 1001);
        PlayerPrefs.SetString("Nickname", "alice");
        PlayerPrefs.SetString("server_url", "127.0.0.1");
        Tap("退出登录按钮");
        Assert.Equal(("未登录", false), (Login.Nickname, Login.IsLogin));
        // Logout resets UserId to 0 and server_url to an empty string.
        Assert.Equal((0, ""), (PlayerPrefs.GetInt("UserId"), PlayerPrefs.GetString("server_url")));
    }

    [Fact]
    public void SwitchServer_TogglesTestAddress()
    {
        PlayerPrefs.SetString("server_url", "127.0.0.1");
        PlayerPrefs.SetString("server_id", "5055");
        Tap("切换服务器");
        Tap("切换服务器");
        // Two taps toggle the address: the first switches to the fixed test address, and the
        // second goes back to the one built from server_url and server_id.
        Assert.True(Logged("showToast(app1:25066, 1)"));
        Assert.True(Logged("showToast(127.0.0.1:5055, 1)"));
    }

    [Fact]
    public void TestButtons_OpenEachPopup()
    {
        Tap("提示框测试按钮");
        Tap("确认框测试按钮");
        Tap("冒泡消息测试按钮");
        Assert.Equal(("title", "content"), (Get<提示框视图>().Title, Get<提示框视图>().Message));
        Assert.Equal(("标题", "内容"), (Get<确认框视图>().Title, Get<确认框视图>().Message));
        Assert.Equal("经验值+100000", Assert.Single(Get<冒泡消息视图>().ItemViewModel).Content);
        Assert.True(Scene.Views["提示框视图"].isVisible && Scene.Views["确认框视图"].isVisible && Scene.Views["冒泡消息视图"].isVisible);
    }

    /// <summary>
    /// Both rows fail: the first is a wrong password, the second a wrong SMS code. Each must show
    /// its tip and leave UserId at 0.
    /// </summary>
    [Theory]
    [InlineData("账号=alice", "密码=wrong", "立即登录按钮", "登录失败,请检查用户名和密码")]
    [InlineData("手机号码=13800000000", "验证码=000000", "确认验证码按钮", "注册失败")]
    public void Login_Refused_ShowsTipAndStaysLoggedOut(string first, string second, string command, string tip)
    {
        Tap(first);
        Tap(second);
        Tap(command);
        WaitFor(() => Tip == tip, tip);
        Assert.Equal((0, false), (PlayerPrefs.GetInt("UserId"), Login.IsLogin));
    }

    [Fact]
    public void SmsCode_SecondTapInCooldown_AsksToWait_LabelResetsAfter60s()
    {
        Tap("手机号码=13800000000");
        Tap("发送验证码按钮");
        WaitFor(() => Tip == "验证码发送成功，请查收。", "sent");
        // The remaining seconds are read from the label, because the reply wait has already used
        // some of the cooldown.
        var left = int.Parse(Login.验证码按钮文字.Replace("秒后重发", ""));
        Tap("发送验证码按钮");
        Assert.Equal($"请耐心等待{left}秒", Tip);
        Seconds(3);
        // Seconds(3) runs about 75 frames of 0.04 s, so the count should drop by about 3. The
        // range allows one second either way for frame rounding.
        Assert.InRange(int.Parse(Login.验证码按钮文字.Replace("秒后重发", "")), left - 4, left - 2);
        Seconds(60);
        // 60 more simulated seconds outlast the cooldown, so the label returns to its initial
        // text.
        Assert.Equal("获取验证码", Login.验证码按钮文字);
    }
}
