using UnityEngine;

/// <summary>
/// Bridge to the Android side of the app, and the build's settings: the web API host, channel and version.
/// </summary>
public class JavaManager : MonoBehaviour
{
    private const string AndroidClass = "com.dalravan.game.JavaManager";

    /// <summary>
    /// Where the web calls go; the start points it at another server.
    /// </summary>
    public static string ApiHost = "https://www.game-config.example";

    public static string ChannelType = global::ChannelType.TapTap.ToString();

    public static string VersionCode = "1.0.0";

    public static bool TryGetPendingAward;

    public static JavaManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void ShowToast(string text, int duration)
    {
        CallAndroid("showToast", text, duration);
    }

    public void ThirdLogin(string platform)
    {
        CallAndroid("thirdLogin", platform);
    }

    public void FCM(string idCard, string userId)
    {
        CallAndroid("fcm", idCard, userId);
    }

    public void OpenReview()
    {
        CallAndroid("openReview");
    }

    public void ShowAd(string userId, string contentId)
    {
        CallAndroid("showAd", userId, contentId);
    }

    private static void CallAndroid(string method, params object[] args)
    {
        using (var jo = new AndroidJavaObject(AndroidClass))
        {
            jo.Call(method, args);
        }
    }
}
