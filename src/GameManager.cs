/*
 * Persistent singleton MonoBehaviour that runs the client's login handshake and keeps session
 * state in static fields that other code reads. Start registers response and event handlers with
 * NetworkFactory, and OnDestroy removes the same set. When OnNetworkStatusChanged gets Connect,
 * OnConnected sends Auth with the stored credentials. OnAuthResponse keeps the server flags and
 * calls EnterGame, and OnEnterGame fills the player fields and sends Doozy signals that open a UI
 * node. A coroutine reports Time.timeScale every ten seconds while the app is not paused, and
 * several server events are passed on as Doozy signals.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using DG.Tweening;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Newtonsoft.Json;
using Doozy.Runtime.Signals;
using UnityEngine;
using UnityEngine.SceneManagement;
using Application = UnityEngine.Application;
using DeviceType = UnityEngine.DeviceType;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned by the first Awake to run; later copies destroy themselves.
    /// GameUtils.ToQualityColor reads its colour fields through this reference, so it must be set
    /// before quality colours are asked for.
    /// </summary>
    public static GameManager Instance;
    public static bool GameStarted;
    public static CharacterObject CharacterMeta;
    public static int CharacterId;
    public static bool IsInCopy;
    public static ModelObject ModelMeta;
    public static PublishType ServerType;
    public static bool CanPay;
    public static bool CanTrade;
    public static bool GlobalServer;

    /// <summary>
    /// Any nonzero stored value counts as true. A missing key reads as 0 from PlayerPrefs, so a
    /// fresh install gives false.
    /// </summary>
    public static bool AdminModel
    {
        get
        {
            if (PlayerPrefs.GetInt("AdminModel") == 0) return false;
            return true;
        }
    }

    /// <summary>
    /// Needs both a positive stored UserId and a non-empty stored Token; a missing key reads as 0
    /// or an empty string, so this is false until both have been saved.
    /// </summary>
    public static bool IsLogin
    {
        get { return UserId > 0 && !string.IsNullOrEmpty(Token); }
    }

    public static int UserId
    {
        get { return PlayerPrefs.GetInt("UserId"); }
    }

    public static string Token
    {
        get { return PlayerPrefs.GetString("Token"); }
    }

    /// <summary>
    /// Only an exact stored 1 counts, unlike AdminModel. OnEnterGame writes this key from the
    /// isCreator flag of each successful entry.
    /// </summary>
    public static bool IsGameManager
    {
        get
        {
            if (PlayerPrefs.GetInt("GameManager") == 1) return true;
            return false;
        }
    }

    /// <summary>
    /// Same rule as IsGameManager, but nothing in this class writes the GameTester key.
    /// </summary>
    public static bool IsGameTester
    {
        get
        {
            if (PlayerPrefs.GetInt("GameTester") == 1) return true;
            return false;
        }
    }


    public static ObjectId ActorId;
    public static int PlayerId;
    public static int ServerId; //当前服务器Id
    public static int AssetNumber;

    /// <summary>
    /// Set only by a successful OnEnterGame.
    /// </summary>
    public static string PlayerName;
    /// <summary>
    /// Set from the Auth response and not changed by OnEnterGame, even though OnEnterGame
    /// overwrites ServerId.
    /// </summary>
    public static string ServerName;
    public static int OriginalServerId; //用户主服Id
    public static string OriginalServerName;

    /// <summary>
    /// OnEnterGame sets it before a cross-server disconnect and resets it on a successful entry,
    /// On重置断开原因 also resets it, and GoHome reads it after disconnecting to decide whether to load a
    /// scene.
    /// </summary>
    public static ClientDisconnectReason DisconnectReason;

    /// <summary>
    /// Backed by a byte, so each value fits in one byte.
    /// </summary>
    public enum ClientDisconnectReason : byte
    {
        未知原因 = 0,
        被其他人顶号 = 1,
        主动退出 = 2,
        进入跨服 = 3,
        返回本服 = 4,
    }

    public static string LevelSceneName = "Level";
    public static string HomeSceneName = "HomeScene";

    /// <summary>
    /// Inspector-set instance colours that GameUtils.ToQualityColor returns for each quality code.
    /// </summary>
    public Color 白色颜色;
    public Color 绿色颜色;
    public Color 蓝色颜色;
    public Color 红色颜色;

    public static string 颜色_0转="#00FF06";
    public static string 颜色_1转 = "#D18500";
    public static string 颜色_2转 = "#00FFFC";

    public static List<string> AddressKeyList = new List<string>();

    public static string DefaultModelName = "士兵系列/三国大刀兵1.prefab";
    public static string ConfigKey = "111111";
    public static float MmoZOrder = 50;

    /// <summary>
    /// Shared between OnApplicationPause, which writes it, and the heartbeat coroutine, which skips
    /// its report while it is true.
    /// </summary>
    private static bool isPause = false;
    /// <summary>
    /// Static holder for the Java object that JoinQQGroup creates; the using block disposes it
    /// after each call.
    /// </summary>
    private static AndroidJavaObject jo;

    /// <summary>
    /// Sent as a byte in the Auth request and used by GoHome to choose between the portrait and the
    /// default scene.
    /// </summary>
    public DeviceOrientation Orientation = DeviceOrientation.Portrait;

    /// <summary>
    /// False only after a VersionNotValid Auth response; every other return code, AuthFailed
    /// included, sets it to true.
    /// </summary>
    public static bool VersionValid;

    private void Awake()
    {
        // Runs before the singleton check, so a duplicate that is about to be destroyed still sets
        // the frame rate.
        Application.targetFrameRate = 25;

        // The first instance survives scene loads, and any later copy removes its own GameObject
        // so one manager keeps the static state and the listeners.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// Every listener added here must be removed in OnDestroy with the same code and method, or
    /// NetworkFactory keeps a handler that points at a destroyed object.
    /// </summary>
    void Start()
    {
        NetworkFactory.AddResponseListener(OperationCode.Auth, OnAuthResponse);
        NetworkFactory.AddResponseListener(OperationCode.EnterGame, OnEnterGame);
        NetworkFactory.AddResponseListener(OperationCode.CreatePlayer, OnCreatePlayerResponse);

        // 响应事件
        NetworkFactory.AddEventListener(EventCode.OpenUiNode, OnOpenUiNode);
        NetworkFactory.AddSubEventListener(SubEventCode.Ui_打开视图, Ui_打开视图);
        NetworkFactory.AddSubEventListener(SubEventCode.界面_关闭全部, On界面_关闭全部);
        NetworkFactory.AddSubEventListener(SubEventCode.重置断开原因, On重置断开原因);
        NetworkFactory.AddSubEventListener(SubEventCode.打开浏览器, On打开浏览器);
        NetworkFactory.AddSubEventListener(SubEventCode.打开淘宝, On打开淘宝);
        NetworkFactory.AddSubEventListener(SubEventCode.打开QQ群, On打开QQ群);
        NetworkFactory.AddEventListener(EventCode.OpenNpcMenu, OnOpenNpcMenu);
        NetworkFactory.AddSubEventListener(SubEventCode.任务对话_展示, 任务对话_展示);
        NetworkFactory.AddEventListener(EventCode.OpenAlertPanel, OnOpenAlertPanelEvent);
        NetworkFactory.AddSubEventListener(SubEventCode.提示_获得活动, 提示_获得活动);
        NetworkFactory.AddEventListener(EventCode.OpenConfirmPanel, OnOpenConfirmPanelEvent);
        NetworkFactory.AddSubEventListener(SubEventCode.任务答题, On任务答题);
        NetworkFactory.AddSubEventListener(SubEventCode.道具_输入使用数量, On道具_输入使用数量);
        NetworkFactory.AddEventListener(EventCode.OpenMessagePop, OnOpenMessagePop);
        NetworkFactory.AddEventListener(EventCode.SendSignal, OnSendSignal);

        // The coroutine has no exit, so it runs as long as this GameObject is alive.
        StartCoroutine(心跳检测());
    }

    System.Collections.IEnumerator 心跳检测()
    {
        while (true)
        {
            // Casting timeScale to byte drops the fraction: 1 is sent as 1, 0.5 as 0 and 2 as 2.
            yield return new WaitForSeconds(10.0f);
            if (isPause == false)
            {
                NetworkFactory.SendOperationEvent(
                    OperationEventCode.上报客户端状态, new object[]
                    {
                        (byte) Time.timeScale
                    });
            }
        }
    }

    /// <summary>
    /// Unlike the other handlers, this indexes parameter 1 and casts it directly rather than going
    /// through TryReadDic, and it only logs the text.
    /// </summary>
    void OnOpenMessagePop(EventData response)
    {
        var str = (string) response.Parameters[1];
        Debug.Log("message pop is " + str);
    }

    /// <summary>
    /// Mirrors the registrations in Start one for one.
    /// </summary>
    private void OnDestroy()
    {
        NetworkFactory.RemoveResponseListener(OperationCode.Auth, OnAuthResponse);
        NetworkFactory.RemoveResponseListener(OperationCode.EnterGame, OnEnterGame);
        NetworkFactory.RemoveResponseListener(OperationCode.CreatePlayer, OnCreatePlayerResponse);

        NetworkFactory.RemoveEventListener(EventCode.OpenUiNode, OnOpenUiNode);
        NetworkFactory.RemoveSubEventListener(SubEventCode.Ui_打开视图, Ui_打开视图);
        NetworkFactory.RemoveSubEventListener(SubEventCode.界面_关闭全部, On界面_关闭全部);
        NetworkFactory.RemoveSubEventListener(SubEventCode.重置断开原因, On重置断开原因);
        NetworkFactory.RemoveSubEventListener(SubEventCode.打开浏览器, On打开浏览器);
        NetworkFactory.RemoveSubEventListener(SubEventCode.打开淘宝, On打开淘宝);
        NetworkFactory.RemoveSubEventListener(SubEventCode.打开QQ群, On打开QQ群);
        NetworkFactory.RemoveEventListener(EventCode.OpenNpcMenu, OnOpenNpcMenu);
        NetworkFactory.RemoveSubEventListener(SubEventCode.任务对话_展示, 任务对话_展示);
        NetworkFactory.RemoveEventListener(EventCode.OpenAlertPanel, OnOpenAlertPanelEvent);
        NetworkFactory.RemoveSubEventListener(SubEventCode.提示_获得活动, 提示_获得活动);
        NetworkFactory.RemoveEventListener(EventCode.OpenConfirmPanel, OnOpenConfirmPanelEvent);
        NetworkFactory.RemoveSubEventListener(SubEventCode.任务答题, On任务答题);
        NetworkFactory.RemoveSubEventListener(SubEventCode.道具_输入使用数量, On道具_输入使用数量);

        NetworkFactory.RemoveEventListener(EventCode.OpenMessagePop, OnOpenMessagePop);
        NetworkFactory.RemoveEventListener(EventCode.SendSignal, OnSendSignal);
    }

    /// <summary>
    /// Parameter 1 is the signal category and parameter 2 the name; a missing key leaves the string
    /// null. The signal is sent with an empty string message.
    /// </summary>
    void OnSendSignal(EventData response)
    {
        string group;
        response.Parameters.TryReadDic(1, out group);

        string name;
        response.Parameters.TryReadDic(2, out name);

        Signal.Send(group, name, "");
    }

    public static void UpdateCatalog()
    {
    }

    void On道具_输入使用数量(EventData response)
    {
    }

    void On任务答题(EventData response)
    {
    }

    void OnOpenConfirmPanelEvent(EventData response)
    {
    }

    void 提示_获得活动(EventData response)
    {
    }

    void OnOpenAlertPanelEvent(EventData response)
    {
    }

    void 任务对话_展示(EventData response)
    {
    }

    void OnOpenNpcMenu(EventData response)
    {
    }

    /// <summary>
    /// Reads the key from parameter 1 and passes it to JoinQQGroup.
    /// </summary>
    void On打开QQ群(EventData response)
    {
        string key;
        response.Parameters.TryReadDic(1, out key);
        JoinQQGroup(key);
    }

    /// <summary>
    /// Pausing only sets the flag; resuming also tells the server the game is in the foreground.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        isPause = pause;
        if (pause == false)
        {
            //游戏开始运行
            Debug.LogFormat("游戏正在前台运行");
            NetworkFactory.SendOperationEvent(OperationEventCode.通知服务器游戏前台运行);
        }
    }

    void On打开淘宝(EventData response)
    {
        string key;
        response.Parameters.TryReadDic(1, out key);
    }

    /// <summary>
    /// Creates the Android Java class named in the string and calls its joinQQGroup method with the
    /// key. A false return shows a hint message; the using block disposes the Java object when the
    /// call ends.
    /// </summary>
    public void JoinQQGroup(string key)
    {
        using (jo = new AndroidJavaObject("com.dalravan.game.qqgroup.QQGroupActivity"))
        {
            if (!jo.Call<bool>("joinQQGroup", key))
            {
                小提示视图.ShowMessage("未安装手机QQ或者版本不支持\n可以手动加入QQ群:<color=red>123456789</color>");
            }
        }
    }

    /// <summary>
    /// Opens whatever string parameter 1 holds through Application.OpenURL.
    /// </summary>
    void On打开浏览器(EventData response)
    {
        string url;
        response.Parameters.TryReadDic(1, out url);
        Application.OpenURL(url);
    }

    void On重置断开原因(EventData response)
    {
        DisconnectReason = ClientDisconnectReason.未知原因;
    }

    void On界面_关闭全部(EventData response)
    {
    }

    /// <summary>
    /// OnEnable and OnDisable add and remove the same sceneLoaded handler, so enabling twice
    /// without disabling does not leave a duplicate subscription.
    /// </summary>
    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
    }

    public void StartEnterGame()
    {
    }

    /// <summary>
    /// Only StatusCode.Connect is handled; other status codes do nothing.
    /// </summary>
    public void OnNetworkStatusChanged(StatusCode statusCode)
    {
        switch (statusCode)
        {
            case StatusCode.Connect:
                OnConnected();
                BaseViewModel<游戏登录视图>.Instance.网络状态 = "成功建立连接";
                break;
        }
    }

    /// <summary>
    /// Starts authentication right after connecting. The server reads the arguments by position, so
    /// their order is part of the protocol.
    /// </summary>
    public void OnConnected()
    {
        var version = 1;
        var datHash = 60;
        var androidStoragePermission = 100;

        // UserId and Token come from PlayerPrefs; the numeric and byte constants are sent as they
        // are.
        NetworkFactory.SendOperation(OperationCode.Auth, UserId, Token, version, datHash, androidStoragePermission,
                                     (byte) 0, (byte) 8, (byte) GetOsType(), GetDeviceUniqueId(), (byte) Orientation, SystemInfo.deviceModel, AssetNumber, JavaManager.ChannelType);
    }

    public static string GetDeviceUniqueId()
    {
        var uniqueId = SystemInfo.deviceUniqueIdentifier;
        Debug.LogFormat("GetDeviceUniqueId=" + uniqueId);
        return uniqueId;
    }


    /// <summary>
    /// Returns the address of the interface named "en0" if there is one; otherwise the first
    /// non-empty address. For interfaces [lo, wlan0] with no en0, lo is read first and kept,
    /// because str is then no longer empty.
    /// </summary>
    public static string GetMacAddress()
    {
        string str = "";
        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
        {
            Debug.Log(ni.Description);
            if (ni.Name == "en0")
            {
                str = ni.GetPhysicalAddress().ToString();
                break;
            }

            if (str == "")
            {
                str = ni.GetPhysicalAddress().ToString();
            }
        }
        return str;
    }

    /// <summary>
    /// Always reports Android, whatever the platform.
    /// </summary>
    public static OsType GetOsType()
    {
        return OsType.Android;
    }

    /// <summary>
    /// Each of the three failure branches returns before EnterGame. The version check must run
    /// before VersionValid is set to true, or an outdated client would be marked valid.
    /// </summary>
    public void OnAuthResponse(OperationResponse response)
    {
        if (response.ReturnCode == ErrorCode.VersionNotValid)
        {
            VersionValid = false;
            Debug.LogFormat("客户端版本过低");
            BaseViewModel<游戏登录视图>.Instance.网络状态 = "认证失败";

           小提示视图.ShowMessage("客户端版本过低\n更新方法:\n点击最下面的<color=red>退出游戏</color>按钮\n然后重新打开游戏即可");
            return;
        }

        VersionValid = true;

        if (response.ReturnCode == ErrorCode.AuthFailed)
        {
            Debug.LogFormat("身份验证失败");
            小提示视图.ShowMessage("身份验证失败");
            // After the generic message, a "ban_user" debug message gets its own text; any other
            // debug message is shown as the server sent it.
            if (response.DebugMessage=="ban_user")
            {
                小提示视图.ShowMessage("账号被禁用");
            }
            else
            {
                小提示视图.ShowMessage(response.DebugMessage);
            }

            BaseViewModel<游戏登录视图>.Instance.网络状态 = "认证失败";
            return;
        }

        // Catches any other nonzero code that the two checks above did not handle.
        if (response.ReturnCode != 0)
        {
            Debug.LogFormat("认证失败,未知错误{0}", response.ReturnCode);
            小提示视图.ShowMessage("认证失败,未知错误" + response.ReturnCode);
            BaseViewModel<游戏登录视图>.Instance.网络状态 = "认证失败";
            return;
        }

        BaseViewModel<游戏登录视图>.Instance.网络状态 = "身份验证成功";


        Debug.LogFormat("身份验证成功");
        // Parameters 1 to 7 are read by key; a missing key leaves the variable at its default
        // value.
        response.Parameters.TryReadDic(1, out IList chars);
        response.Parameters.TryReadDic(2, out bool pay);
        response.Parameters.TryReadDic(3, out bool trade);
        response.Parameters.TryReadDic(4, out string packageUrl);
        response.Parameters.TryReadDic(5, out bool isGlobalServer);
        response.Parameters.TryReadDic(6, out int serverId);
        response.Parameters.TryReadDic(7, out string serverName);
        CanPay = pay;
        CanTrade = trade;
        GlobalServer = isGlobalServer;
        ServerId = serverId;
        ServerName = serverName;
        // The home server fields change only on a non-global server, so during a cross-server
        // session they keep the values from the last home login or from OnEnterGame's
        // CrossServerLogin branch.
        if (!GlobalServer)
        {
            OriginalServerId = serverId;
            OriginalServerName = serverName;
        }
        EnterGame();
    }

    /// <summary>
    /// On success, parameter 1 is deserialized into a PlayerEntity and the new PlayerId is used to
    /// enter the game; on failure the debug message is only logged.
    /// </summary>
    public void OnCreatePlayerResponse(OperationResponse response)
    {
        if (response.ReturnCode == 0)
        {
            response.Parameters.TryReadDic(1, out Dictionary<byte, object> entityDic);
            var entity = new PlayerEntity();
            NetworkDataContract<PlayerEntity>.Deserialize(entityDic, entity);
            Debug.LogFormat("创建了新的角色:{0}", entity.PlayerId);
            EnterGame(entity.PlayerId);
        }
        else
        {
            Debug.LogFormat("... 创建失败 {0}", response.DebugMessage);
        }
    }

    /// <summary>
    /// OnAuthResponse calls this with the default 0, and OnCreatePlayerResponse passes the new
    /// player's id.
    /// </summary>
    public void EnterGame(int playerId = 0)
    {
        NetworkFactory.SendOperation(OperationCode.EnterGame, playerId);
    }

    public void OnEnterGame(OperationResponse response)
    {
        // The server points the client to another server: its id and name are stored as the home
        // server, the reason is set, and the connection is closed.
        if (response.ReturnCode == ErrorCode.CrossServerLogin)
        {
            response.Parameters.TryReadDic(1, out int serverId);
            response.Parameters.TryReadDic(2, out string serverName);
            OriginalServerId = serverId;
            OriginalServerName = serverName;
            DisconnectReason = ClientDisconnectReason.进入跨服;
            NetworkFactory.Instance.Disconnect();
            return;
        }

        // NoPlayer is only logged here; no view is opened for creating a character.
        if (response.ReturnCode == ErrorCode.NoPlayer)
        {
            Debug.LogFormat("还未创建角色,引导创建");
            return;
        }

        if (response.ReturnCode != ErrorCode.OK)
        {
            Debug.LogErrorFormat("进入游戏失败 : {0}", response.DebugMessage);
            return;
        }


        // Parameters 1 to 8 are read by key; charId arrives as a byte and is widened into
        // CharacterId.
        response.Parameters.TryReadDic(1, out ObjectId actorId);
        response.Parameters.TryReadDic(2, out byte charId);
        response.Parameters.TryReadDic(3, out string playerName);
        response.Parameters.TryReadDic(4, out int playerId);
        response.Parameters.TryReadDic(5, out int _serverId);
        response.Parameters.TryReadDic(6, out bool isHomeTown);
        response.Parameters.TryReadDic(7, out bool isCreator);
        response.Parameters.TryReadDic(8, out int playerLevel);

        BaseViewModel<顶部角色信息视图>.Instance.等级 = playerLevel;

        // Stores the creator flag under the key that IsGameManager reads.
        PlayerPrefs.SetInt("GameManager", isCreator ? 1 : 0);
        // Reports the time scale right away instead of waiting up to ten seconds for the
        // heartbeat.
        NetworkFactory.SendOperationEvent(OperationEventCode.上报客户端状态, (byte) Time.timeScale);

        CharacterId = charId;
        ActorId = actorId;
        PlayerName = playerName;
        PlayerId = playerId;
        ServerId = _serverId;
        // A successful entry clears any reason left from an earlier disconnect.
        DisconnectReason = ClientDisconnectReason.未知原因;

        Debug.LogFormat("成功进入游戏:{0},{1},{2}", playerId, playerName, _serverId);

        BaseViewModel<游戏登录视图>.Instance.网络状态 = "成功进入游戏";
        GameStarted = true;

        NetworkFactory.SendOperationEvent(OperationEventCode.通知服务器游戏前台运行);

        // While a pending award is being handled, no node is loaded; otherwise isHomeTown picks
        // which node to load.
        if (!JavaManager.TryGetPendingAward)
        {
            //初始加载前游戏进入
            if (isHomeTown)
            {
                Signal.Send("加载节点", "战斗", "");
            }
            else
            {
                Signal.Send("加载节点", "首页","abc");
            }
        }

        JavaManager.Instance.ShowToast("成功进入游戏", 1);


        // The reconnect view is told about the entry only if its instance exists.
        if (BaseViewModel<网络重连视图>.Instance != null)
        {
            BaseViewModel<网络重连视图>.Instance.OnEnterGame();
        }
    }

    public void Logout()
    {
        NetworkFactory.SendOperation(OperationCode.Logout);
    }

    public static bool IsInLevel
    {
        get { return SceneManager.GetActiveScene().name == LevelSceneName; }
    }

    /// <summary>
    /// GoHome sets this on its first call, and after that every call returns at once; nothing in
    /// this class sets it back to false.
    /// </summary>
    public static bool IsGoingHome = false;
    public void GoHome()
    {
        if (IsGoingHome == true)
        {
            return;
        }

        IsGoingHome = true;

        Debug.LogFormat("will go home");
        //请求返回主城的过程比较繁琐，目前我们认为，当玩家离开当前场景的时候，才会去请求返回主城
        if (SceneManager.GetActiveScene().name == "Level2" || SceneManager.GetActiveScene().name.Contains("Level3"))
        {
            NetworkFactory.Instance.Disconnect();
            
            // Read after Disconnect, so it sees any value set up to this point. A scene loads only
            // for the two reasons checked; any other reason stays in the current scene.
            if (DisconnectReason == ClientDisconnectReason.主动退出 || DisconnectReason == ClientDisconnectReason.被其他人顶号)
            {
                if (Instance.Orientation == DeviceOrientation.Portrait)
                {
                    SceneManager.LoadSceneAsync("PortraitLevel1");
                }
                else
                {
                    SceneManager.LoadSceneAsync("Level1");
                }
            }
        }
    }

    /// <summary>
    /// Parameter 1 is the signal category and parameter 2 the node name, both sent on as a Doozy
    /// signal; parameter 3 is read but not used.
    /// </summary>
    private void OnOpenUiNode(EventData eventData)
    {
        eventData.Parameters.TryReadDic(1, out string graphType);
        eventData.Parameters.TryReadDic(2, out string nodeName);
        eventData.Parameters.TryReadDic(3, out Dictionary<byte, object> dic);
        Debug.LogFormat("will open graph {0},node {1}", graphType, nodeName);
        Signal.Send(graphType, nodeName);
    }


    /// <summary>
    /// Same forwarding as OnOpenUiNode, but without a third parameter.
    /// </summary>
    private void Ui_打开视图(EventData response)
    {
        response.Parameters.TryReadDic(1, out string graphType);
        response.Parameters.TryReadDic(2, out string nodeName);
        Signal.Send(graphType, nodeName);
    }
}
