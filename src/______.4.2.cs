/*
 * Shows a reconnect panel and retries the connection while a game is running, and ends the session
 * on an exit-game signal. A coroutine started in OnStart polls NetworkFactory.StatusCode every
 * second. The receiver created in Awake listens on the 功能/退出游戏 signal stream only while the
 * component is enabled. GameManager.GameStarted is the shared flag that turns reconnect attempts
 * on.
 */
using System.Collections;
using System.Linq;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager.Containers;
using UnityEngine;

public class 网络重连视图 : BaseViewModel<网络重连视图>
{
    UIView View;
    SignalReceiver m_SignalReceiver;
    SignalStream m_SignalStream;
    /// <summary>
    /// Awake runs before OnEnable, so the stream and receiver already exist when OnEnable connects
    /// them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        m_SignalStream = SignalStream.Get("功能", "退出游戏");
        m_SignalReceiver = new SignalReceiver().SetOnSignalCallback(OnSignal);
    }
    protected override void OnStart()
    {
        View = UIView.database.FirstOrDefault(p => p.Id.Category == "功能页面" && p.Id.Name == "网络重连");
        if (View == null)
        {
            Debug.LogErrorFormat("网络重连视图页面丢失");
        }
        StartCoroutine(CheckNetwork());
    }

    void OnSignal(Signal signal)
    {
        // The flag is cleared before disconnecting, so the polling loop does not treat the drop as
        // a reason to show the panel and reconnect.
        GameManager.GameStarted = false;
        NetworkFactory.Instance.Disconnect();
        View.InstantHide();
        Debug.LogFormat("退出游戏");
    }

    void OnEnable()
    {
        m_SignalStream.ConnectReceiver(m_SignalReceiver);
    }
    void OnDisable()
    {
        m_SignalStream.DisconnectReceiver(m_SignalReceiver);
    }
    IEnumerator CheckNetwork()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            if (NetworkFactory.StatusCode == ExitGames.Client.Photon.StatusCode.Connect)
            {
                if (View.isVisible)
                {
                    View.InstantHide();
                }
            }
            else
            {               
                // When no game has started, a lost connection is left alone and the panel stays as
                // it is.
                if (GameManager.GameStarted)
                {
                    Debug.LogFormat("尝试重连：" + NetworkFactory.StatusCode.ToString());
                    View.InstantShow();
                    NetworkFactory.Instance.ReConnect();
                    // This extra wait spaces reconnect attempts at least two seconds apart.
                    yield return new WaitForSeconds(1f);
                }               
            }
        }
    }
    public void OnEnterGame()
    {
        if (View.isVisible)
        {
            View.InstantHide();
        }
    }
}
