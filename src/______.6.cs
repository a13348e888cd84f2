/*
 * Drives the login screen: account and password login, SMS-code login, and the start-game button
 * that leads to a server connection. Both login paths post to HTTP endpoints and on success share
 * OnUserLoginSuccess. That method stores the user id and token in PlayerPrefs, refreshes the shown
 * login state and fetches the profile through GetUserInfo. The profile supplies the server
 * address, server id and china_ok flag, and then the start-button logic runs again. 点击开始游戏按钮
 * checks consent, and EnterGameAsync passes login, china_ok and server-address checks before
 * connecting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Doozy.Runtime.Signals;
using ExitGames.Client.Photon;
using Hope.Common.Meta;
using Newtonsoft.Json.Linq;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;

/*
 * 游戏登录界面
 */
public class 游戏登录视图 : BaseViewModel<游戏登录视图>
{
    public static string Unionid;
    /// <summary>
    /// Seconds left before another SMS code may be requested. Each request sets it to 60, and
    /// CountDown counts it down.
    /// </summary>
    private byte _remainSecond;

    private string _账号;

    public string 账号
    {
        get => _账号;
        set => SetProperty(ref _账号, value);
    }

    private string _密码;

    public string 密码
    {
        get => _密码;
        set => SetProperty(ref _密码, value);
    }

    private bool _显示账号登录页面;

    public bool 显示账号登录页面
    {
        get => _显示账号登录页面;
        set => SetProperty(ref _显示账号登录页面, value);
    }


    private bool _显示单纯手机登录页面;

    public bool 显示单纯手机登录页面
    {
        get => _显示单纯手机登录页面;
        set => SetProperty(ref _显示单纯手机登录页面, value);
    }

    private ICommand _开始游戏按钮;

    public ICommand 开始游戏按钮
    {
        get => _开始游戏按钮;
        set => SetProperty(ref _开始游戏按钮, value);
    }

    private ICommand _立即登录按钮;

    public ICommand 立即登录按钮
    {
        get => _立即登录按钮;
        set => SetProperty(ref _立即登录按钮, value);
    }

    private ICommand _返回首页按钮;

    public ICommand 返回首页按钮
    {
        get => _返回首页按钮;
        set => SetProperty(ref _返回首页按钮, value);
    }


    private ICommand _账号登录按钮;

    public ICommand 账号登录按钮
    {
        get => _账号登录按钮;
        set => SetProperty(ref _账号登录按钮, value);
    }

    private ICommand _切换服务器;

    public ICommand 切换服务器
    {
        get => _切换服务器;
        set => SetProperty(ref _切换服务器, value);
    }

    private ICommand _检查更新按钮;

    public ICommand 检查更新按钮
    {
        get => _检查更新按钮;
        set => SetProperty(ref _检查更新按钮, value);
    }

    private ICommand _退出登录按钮;

    public ICommand 退出登录按钮
    {
        get => _退出登录按钮;
        set => SetProperty(ref _退出登录按钮, value);
    }

    private ICommand _提示框测试按钮;

    public ICommand 提示框测试按钮
    {
        get => _提示框测试按钮;
        set => SetProperty(ref _提示框测试按钮, value);
    }

    private ICommand _确认框测试按钮;

    public ICommand 确认框测试按钮
    {
        get => _确认框测试按钮;
        set => SetProperty(ref _确认框测试按钮, value);
    }

    private ICommand _冒泡消息测试按钮;

    public ICommand 冒泡消息测试按钮
    {
        get => _冒泡消息测试按钮;
        set => SetProperty(ref _冒泡消息测试按钮, value);
    }

    private ICommand _发送验证码按钮;

    public ICommand 发送验证码按钮
    {
        get => _发送验证码按钮;
        set => SetProperty(ref _发送验证码按钮, value);
    }

    private ICommand _确认验证码按钮;

    public ICommand 确认验证码按钮
    {
        get => _确认验证码按钮;
        set => SetProperty(ref _确认验证码按钮, value);
    }

    private int _userId;

    public int UserId
    {
        get => _userId;
        set => SetProperty(ref _userId, value);
    }

    private string _version;

    public string Version
    {
        get => _version;
        set => SetProperty(ref _version, value);
    }


    private string _nickname;

    public string Nickname
    {
        get => _nickname;
        set => SetProperty(ref _nickname, value);
    }

    private bool _isLogin;

    public bool IsLogin
    {
        get => _isLogin;
        set => SetProperty(ref _isLogin, value);
    }

    private string _网络状态;

    public string 网络状态
    {
        get => _网络状态;
        set => SetProperty(ref _网络状态, value);
    }

    private string _手机号码;

    public string 手机号码
    {
        get => _手机号码;
        set => SetProperty(ref _手机号码, value);
    }

    private string _验证码;

    public string 验证码
    {
        get => _验证码;
        set => SetProperty(ref _验证码, value);
    }

    /// <summary>
    /// True only when the stored china_ok is exactly 1; a missing key reads as 0, so the check
    /// fails until a 1 has been stored.
    /// </summary>
    public static bool IsChinaVerify => PlayerPrefs.GetInt("china_ok") == 1;
    private string _验证码按钮文字;

    public string 验证码按钮文字
    {
        get => _验证码按钮文字;
        set => SetProperty(ref _验证码按钮文字, value);
    }

    private bool _同意隐私政策;

    public bool 同意隐私政策
    {
        get => _同意隐私政策;
        set
        {
            // Writes are dropped until OnShowStart sets started, so neither the field nor
            // PlayerPrefs change before the screen has been shown; after that, each write is also
            // saved under 同意隐私政策.
            if (!started)
            {
                return;
            }

            PlayerPrefs.SetInt("同意隐私政策", value ? 1 : 0);
            SetProperty(ref _同意隐私政策, value);
        }
    }

    public void 刷新登录信息()
    {
        // IsLogin is reset first and becomes true only for a stored UserId above 0; otherwise the
        // nickname is forced to 未登录. A missing UserId key reads as 0, so a fresh install shows as
        // logged out.
        IsLogin = false;
        UserId = PlayerPrefs.GetInt("UserId");
        Nickname = PlayerPrefs.GetString("Nickname");
        if (UserId <= 0)
        {
            IsLogin = false;
            Nickname = "未登录";
            return;
        }

        IsLogin = true;
    }


    public void 点击开始游戏按钮()
    {
        网络状态 = "";
        // Without consent the button only shows a hint, and no login or connection is tried.
        if (!同意隐私政策)
        {
            小提示视图.ShowMessage("需要阅读并接受隐私政策");
            return;
        }

        StartCoroutine(EnterGameAsync());
    }

    private IEnumerator EnterGameAsync()
    {
        // Each failed check hands off and ends the coroutine. A GameManager.UserId of 0 starts a
        // TapTap third-party login, and a china_ok other than 1 calls FCM with the user id. The
        // connection is attempted only after both checks pass.
        if (GameManager.UserId == 0)
        {
            Debug.LogFormat($"还未登录");
            JavaManager.Instance.ThirdLogin("TapTap");
            yield break;
        }

        Debug.LogFormat($"用户已经登录:" + GameManager.UserId);
        if (!IsChinaVerify)
        {
            JavaManager.Instance.FCM("", GameManager.UserId.ToString());
            yield break;
        }

        Debug.LogFormat($"防沉迷验证通过");
        //点击开始游戏按钮
        Debug.LogFormat($"点击了开始游戏按钮");

        var url = GetServerUrl();
        // GetServerUrl returns an empty string whenever no server_id is stored, and the player is
        // then told to log out and retry.
        if (string.IsNullOrEmpty(url))
        {
            小提示视图.ShowMessage("请退出登录后重试");
            yield break;
        }

        网络状态 = "正在连接服务器";
        NetworkFactory.Instance.Connect(url );
    }

    void 点击提示框按钮()
    {
    }

    //获取验证码
    private void 点击发送验证码按钮()
    {
        // A request is refused while the countdown runs, and the hint shows the seconds left.
        if (_remainSecond > 0)
        {
            小提示视图.ShowMessage($"请耐心等待{_remainSecond}秒");
            return;
        }

        Debug.LogFormat($"获取验证码");
        Dictionary<string, string> req = new Dictionary<string, string>();
        req.Add("mobile", this.手机号码);
        req.Add("type", "login");
        // The countdown starts before the POST is sent, so a failed request still blocks resending
        // until it ends.
        this._remainSecond = 60;
        StartCoroutine(CountDown());
        StartCoroutine(NetworkFactory.SendHttpPost("sms/send?from=taptap", "获取验证码失败", req,
            s => { 小提示视图.ShowMessage("验证码发送成功，请查收。"); }));
    }

    private IEnumerator CountDown()
    {
        // Each run decrements once, updates the button text and, after one second, starts a fresh
        // copy of itself. Starting from 60, the first run shows 59秒后重发, and the run that reaches 0
        // restores 获取验证码 about 59 seconds later.
        _remainSecond--;
        if (_remainSecond <= 0)
        {
            验证码按钮文字 = "获取验证码";
            yield break;
        }

        验证码按钮文字 = _remainSecond + "秒后重发";
        yield return new WaitForSeconds(1f);
        StartCoroutine(CountDown());
    }

    //验证码验证
    private void 点击确认验证码按钮()
    {
        Dictionary<string, string> req = new Dictionary<string, string>();
        req.Add("mobile", this.手机号码);
        req.Add("code", this.验证码);
        req.Add("register", "1");
        req.Add("type", "login");
        req.Add("register_reason", "APP注册_" + Application.platform.ToString());
        StartCoroutine(NetworkFactory.SendHttpPost("sms/verify", "注册失败", req, (str) =>
        {
            // Logging in counts as accepting the privacy policy, though the setter still drops the
            // value unless the screen has been shown. Both login callbacks take the same steps
            // from here.
            同意隐私政策 = true;
            PlayerPrefs.SetInt("china_ok", 0);
            Debug.LogFormat($"登录成功");
            this.显示账号登录页面 = false;
            this.显示单纯手机登录页面 = false;
            OnUserLoginSuccess(str);
        }));
    }


    private void 点击返回首页按钮()
    {
        显示账号登录页面 = false;
        显示单纯手机登录页面 = false;
    }

    private void 点击立即登录按钮()
    {
        Debug.LogFormat($"开始登录了 {PlayerPrefs.GetInt("UserId")}");
        Dictionary<string, string> req = new Dictionary<string, string>();
        req.Add("username", this.账号);
        req.Add("password", this.密码);
        StartCoroutine(NetworkFactory.SendHttpPost("loginV2", "登录失败,请检查用户名和密码", req, (str) =>
        {
            同意隐私政策 = true;
            PlayerPrefs.SetInt("china_ok", 0);
            Debug.LogFormat($"登录成功");
            this.显示账号登录页面 = false;
            this.显示单纯手机登录页面 = false;
            OnUserLoginSuccess(str);
        }));
    }

    private void 点击账号登录按钮()
    {
        // An account already known to GameManager is sent to the start button instead of opening
        // the account form.
        if (GameManager.UserId > 0)
        {
            小提示视图.ShowMessage("请点击开始游戏");
            return;
        }

        显示账号登录页面 = true;
    }

    IEnumerator SyncVersion()
    {
        var asyncHandler = Addressables.LoadAssetAsync<TextAsset>("version");
        yield return asyncHandler;
        if (!asyncHandler.IsValid())
        {
            JavaManager.Instance.ShowToast("获取版本号失败", 1);
            yield break;
        }

        // An invalid handle only raises a toast, and a failed load releases the handle. In both
        // cases Version keeps the text set in OnStart, which holds only the version code.
        if (asyncHandler.Status != AsyncOperationStatus.Succeeded)
        {
            Addressables.Release(asyncHandler);
            yield break;
        }

        var str = asyncHandler.Result.text;
        try
        {
            // Non-numeric text leaves GameManager.AssetNumber unchanged, yet the raw text is still
            // shown; for the text 12 the label becomes 版本号:<VersionCode>（12）.
            GameManager.AssetNumber = Convert.ToInt32(str);
        }
        catch (Exception e)
        {
        }

        Version = "版本号:" + JavaManager.VersionCode + "（" + str + "）";
        Addressables.Release(asyncHandler);
    }
    


    //登录成功之后会执行这里
    public void OnUserLoginSuccess(string jsonData)
    {
        Debug.Log("user login success");
        // The reply is expected to hold data.id and data.attributes.access_token. 刷新登录信息 runs
        // before the profile request, so the screen already reflects the new UserId while that
        // request is pending.
        var json = JObject.Parse(jsonData);
        var accessToken = Convert.ToString(json["data"]?["attributes"]?["access_token"]);
        var userId = Convert.ToInt32(Convert.ToString(json["data"]?["id"]));
        PlayerPrefs.SetInt("UserId", userId);
        PlayerPrefs.SetString("Token", accessToken);
        Debug.Log($"userId={userId}");
        刷新登录信息();
        StartCoroutine(GetUserInfo(accessToken));
    }

    private IEnumerator GetUserInfo(string access_token)
    {
        //网页登录后的服务器地址
        using UnityWebRequest webRequestUser =
            UnityWebRequest.Get(JavaManager.ApiHost + "/api/userwechat");
        webRequestUser.SetRequestHeader("Authorization", "Bearer " + access_token);
        webRequestUser.SetRequestHeader("Accept", "application/json");
        yield return webRequestUser.SendWebRequest();
        // On success the callback stores the profile in PlayerPrefs and ends by calling the start
        // button in code, so a successful login continues into the start checks without another
        // tap.
        NetworkFactory.PostRequest(webRequestUser, "读取用户信息失败", (str) => //用户信息读取成功
        {
            Debug.Log("user info=" + str);
            var jsonObject = JObject.Parse(str);
            try
            {
                // Only the server address and id are guarded; a problem here shows a hint, but the
                // remaining fields are still written.
                var serverUrl = Convert.ToString(jsonObject["data"]?["attributes"]?["server_url"]);
                var serverId = Convert.ToString(jsonObject["data"]?["attributes"]?["server_id"]);
                Debug.Log("final server_id = " + serverUrl + ":" + serverId);
                PlayerPrefs.SetString("server_url", serverUrl);
                PlayerPrefs.SetString("server_id", serverId);
            }
            catch (Exception e)
            {
                小提示视图.ShowMessage("解析错误，请联系管理员");
            }

            // The server's value replaces the china_ok of 0 set locally at login.
            PlayerPrefs.SetInt("china_ok",
                Convert.ToInt32(Convert.ToString(jsonObject["data"]?["attributes"]?["china_ok"])));
            PlayerPrefs.SetString("Nickname", Convert.ToString(jsonObject["data"]?["attributes"]?["username"]));
            PlayerPrefs.SetString("Headimgurl", Convert.ToString(jsonObject["data"]?["attributes"]?["avatarUrl"]));
            PlayerPrefs.SetInt("GameManager", Convert.ToBoolean(Convert.ToString(jsonObject["data"]?["attributes"]?["game_manager"])) ? 1 : 0);
            PlayerPrefs.SetInt("GameTester", Convert.ToBoolean(Convert.ToString(jsonObject["data"]?["attributes"]?["game_tester"])) ? 1 : 0);
            点击开始游戏按钮();
        }, null);
    }

    public void Logout()
    {
        Debug.Log("invoke logout");
        
    }

    /// <summary>
    /// Because the field is static, every instance shares the test-server choice, and it persists
    /// for as long as the process runs.
    /// </summary>
    private static bool testMode = false;
    bool started;

    private void 点击检查更新按钮()
    {
    }

    private void 点击退出登录按钮()
    {
        // DeleteAll clears every stored key, including UserId, Token, server_url, server_id,
        // china_ok and the consent flag. The consent property keeps its value until OnShowStart
        // reads the cleared key.
        PlayerPrefs.DeleteAll();
        刷新登录信息();
    }

    private void 点击确认框测试按钮()
    {
        // Passing a local action makes the confirm dialog run that action on accept instead of
        // answering the server.
        确认框视图.Instance.OpenConfirm("标题", "内容", () =>
        {
            冒泡消息视图.ShowMessage("你点击了确定按钮");
        });
    }

    private void 点击提示框测试按钮()
    {
        提示框视图.Instance.Show("title", "content");
    }

    private void 点击冒泡消息测试按钮()
    {
        冒泡消息视图.ShowMessage("经验值+100000");
    }

    private void 点击切换服务器按钮()
    {
        testMode = !testMode;
        // The toast shows the address GetServerUrl now returns with .gameserver.example removed,
        // for example app1:25066 while test mode is on.
        JavaManager.Instance.ShowToast(GetServerUrl().Replace(".gameserver.example", ""), 1);
    }

    /// <summary>
    /// 获取服务器地址
    /// </summary>
    /// <returns></returns>
    private string GetServerUrl()
    {
        if (testMode)
        {
            return "app1.gameserver.example:25066";
        }

        var serverAddress = "app1.gameserver.example";
        var newServerAddress = PlayerPrefs.GetString("server_url");
        if (!string.IsNullOrEmpty(newServerAddress))
        {
            serverAddress = newServerAddress;
        }

        var serverId = PlayerPrefs.GetString("server_id");
        // If no server_id is stored, the result is empty whatever the address. Otherwise, with
        // server_url empty and server_id 7, the result is app1.gameserver.example:7.
        return string.IsNullOrEmpty(serverId) ? "" : serverAddress + ":" + serverId;
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void OnSignal(Signal signal)
    {
        Debug.LogFormat("OnSignal here");
    }


    protected override void OnStart()
    {
        // The commands are created here, so bindings see them only after start; the page flags and
        // the code-button text are also reset to their idle values.
        开始游戏按钮 = new DelegateCommand(点击开始游戏按钮);
        退出登录按钮 = new DelegateCommand(点击退出登录按钮);
        冒泡消息测试按钮 = new DelegateCommand(点击冒泡消息测试按钮);
        提示框测试按钮 = new DelegateCommand(点击提示框测试按钮);
        确认框测试按钮 = new DelegateCommand(点击确认框测试按钮);
        检查更新按钮 = new DelegateCommand(点击检查更新按钮);
        切换服务器 = new DelegateCommand(点击切换服务器按钮);
        账号登录按钮 = new DelegateCommand(点击账号登录按钮);
        立即登录按钮 = new DelegateCommand(点击立即登录按钮);
        返回首页按钮 = new DelegateCommand(点击返回首页按钮);
        发送验证码按钮 = new DelegateCommand(点击发送验证码按钮);
        确认验证码按钮 = new DelegateCommand(点击确认验证码按钮);
        显示账号登录页面 = false;
        显示单纯手机登录页面 = false;
        验证码按钮文字 = "获取验证码";
        // Version first shows only the app version code; SyncVersion replaces it once the version
        // asset has loaded.
        Version = "版本号:" + JavaManager.VersionCode;
        StartCoroutine(SyncVersion());
    }

    public override void OnShowStart()
    {
        刷新登录信息();
        网络状态 = "";
        // started must be set before the consent is read back, or the setter would drop the value;
        // the setter then writes that same value back to PlayerPrefs.
        started = true;
        GameManager.GameStarted = false;
        同意隐私政策 = PlayerPrefs.GetInt("同意隐私政策", 0) == 1;
        string channelType = JavaManager.ChannelType.ToLower();
        Debug.Log("A1**************channelType***************==="+channelType);
    }

   
}
