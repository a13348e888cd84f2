/*
 * Runs the client's one Photon connection and the login screen's web API calls. Awake registers
 * the custom wire types and creates the peer. Update calls Service each frame, and Photon calls
 * OnOperationResponse, OnEvent and OnStatusChanged from inside that call. Those callbacks dispatch
 * to static listener tables keyed by code. Because the tables are static, screens can register
 * before this component wakes. Sends turn their arguments into position-keyed parameter
 * dictionaries and are dropped unless StatusCode is Connect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Model;
using MongoDB.Bson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The client's network layer: one Photon peer serviced every frame, listener registries by code, and the
/// web API posts of the login screen.
/// </summary>
public class NetworkFactory : MonoBehaviour, IPhotonPeerListener
{
    private const string AppName = "Game";

    /// <summary>
    /// Each code holds one multicast delegate that combines every listener added for it.
    /// </summary>
    private static readonly Dictionary<OperationCode, Action<OperationResponse>> ResponseListeners = new Dictionary<OperationCode, Action<OperationResponse>>();
    private static readonly Dictionary<EventCode, Action<EventData>> EventListeners = new Dictionary<EventCode, Action<EventData>>();
    private static readonly Dictionary<SubEventCode, Action<EventData>> SubEventListeners = new Dictionary<SubEventCode, Action<EventData>>();

    public static NetworkFactory Instance { get; private set; }

    /// <summary>
    /// This is static and starts at Disconnect. Send checks it for Connect before anything goes
    /// out.
    /// </summary>
    public static StatusCode StatusCode { get; private set; } = StatusCode.Disconnect;

    private PhotonPeer _peer;
    private string _url;

    public static void RegisterTypes()
    {
        // Both custom types get a one-byte type code and a byte converter, so they can travel
        // inside parameter dictionaries. The server has to use the same codes.
        PhotonPeer.RegisterType(typeof(ObjectId), (byte)'O', o => ((ObjectId)o).ToByteArray(), b => new ObjectId(b));
        PhotonPeer.RegisterType(typeof(BattleUnitId), (byte)'U', BattleUnitId.Serialize, BattleUnitId.Deserialize);
    }

    private void Awake()
    {
        Instance = this;
        RegisterTypes();
        _peer = new PhotonPeer(this, ConnectionProtocol.Tcp);
    }

    private void Update()
    {
        // Service sends queued operations and dispatches incoming ones. Every callback below
        // therefore runs inside this call, on the main thread.
        _peer.Service();
    }

    private void OnDestroy()
    {
        _peer.Disconnect();
        // The status is reset here directly, so Send drops everything from this point on.
        StatusCode = StatusCode.Disconnect;
    }

    /// <summary>
    /// url is "host:port"; it is kept for ReConnect.
    /// </summary>
    public void Connect(string url)
    {
        _url = url;
        Debug.LogFormat("连接服务器 {0}", url);
        _peer.Connect(url, AppName);
    }

    public void ReConnect()
    {
        // A reconnect happens only after an earlier Connect and only when the peer is fully
        // Disconnected. A peer that is connecting or connected is left alone.
        if (!string.IsNullOrEmpty(_url) && _peer.PeerState == PeerStateValue.Disconnected)
        {
            Connect(_url);
        }
    }

    public void Disconnect()
    {
        _peer.Disconnect();
    }

    public static void AddResponseListener(OperationCode code, Action<OperationResponse> listener) => Add(ResponseListeners, code, listener);
    public static void RemoveResponseListener(OperationCode code, Action<OperationResponse> listener) => Remove(ResponseListeners, code, listener);
    public static void AddEventListener(EventCode code, Action<EventData> listener) => Add(EventListeners, code, listener);
    public static void RemoveEventListener(EventCode code, Action<EventData> listener) => Remove(EventListeners, code, listener);
    public static void AddSubEventListener(SubEventCode code, Action<EventData> listener) => Add(SubEventListeners, code, listener);
    public static void RemoveSubEventListener(SubEventCode code, Action<EventData> listener) => Remove(SubEventListeners, code, listener);

    private static void Add<TCode, T>(Dictionary<TCode, Action<T>> listeners, TCode code, Action<T> listener)
    {
        listeners.TryGetValue(code, out var current);
        // Combining with a missing (null) entry just gives the listener itself. Adding the same
        // listener twice makes it run twice.
        listeners[code] = current + listener;
    }

    private static void Remove<TCode, T>(Dictionary<TCode, Action<T>> listeners, TCode code, Action<T> listener)
    {
        if (listeners.TryGetValue(code, out var current))
        {
            // Removing the last listener leaves a null entry, which the dispatchers skip with
            // their null-conditional call.
            listeners[code] = current - listener;
        }
    }

    /// <summary>
    /// The arguments go out keyed by position; nothing is sent while not connected.
    /// </summary>
    public static void SendOperation(OperationCode code, params object[] args)
    {
        // Arguments are keyed by position, e.g. SendOperation(Auth, a, b) sends {0: a, 1: b}.
        Send((byte)code, ToParameters(args));
    }

    public static void SendOperationEvent(OperationEventCode code, params object[] args)
    {
        SendOperationEvent((short)code, args);
    }

    /// <summary>
    /// An operation event travels as one carrier operation with its code under SubOperationCode.
    /// </summary>
    public static void SendOperationEvent(short code, params object[] args)
    {
        var parameters = ToParameters(args);
        // For example, SendOperationEvent(ItemGet, 5) sends operation 1 with {0: 5, 101:
        // (short)41}. The code is written after the positional keys.
        parameters[(byte)ParameterCode.SubOperationCode] = code;
        Send((byte)OperationCode.OperationEvent, parameters);
    }

    private static Dictionary<byte, object> ToParameters(object[] args)
    {
        var parameters = new Dictionary<byte, object>();
        for (byte i = 0; i < args.Length; i++)
        {
            parameters[i] = args[i];
        }
        return parameters;
    }

    private static void Send(byte code, Dictionary<byte, object> parameters)
    {
        // A send while disconnected is dropped with no queue and no error to the caller.
        if (Instance == null || StatusCode != StatusCode.Connect)
        {
            return;
        }
        Instance._peer.SendOperation(code, parameters);
    }

    public void OnOperationResponse(OperationResponse operationResponse)
    {
        // Any incoming byte is cast to the enum, so codes with no listener are simply ignored.
        if (ResponseListeners.TryGetValue((OperationCode)operationResponse.OperationCode, out var listener))
        {
            listener?.Invoke(operationResponse);
        }
    }

    public void OnEvent(EventData eventData)
    {
        if (eventData.Code == (byte)EventCode.SubEvent)
        {
            // The sub code is read as a short and cast to SubEventCode, which also covers the
            // equipment range. The return below keeps SubEvent out of EventListeners even when no
            // sub listener exists.
            if (eventData.Parameters.TryReadDic((byte)ParameterCode.SubOperationCode, out short subCode)
                && SubEventListeners.TryGetValue((SubEventCode)subCode, out var subListener))
            {
                subListener?.Invoke(eventData);
            }
            return;
        }

        if (EventListeners.TryGetValue((EventCode)eventData.Code, out var listener))
        {
            listener?.Invoke(eventData);
        }
    }

    public void OnStatusChanged(StatusCode statusCode)
    {
        Debug.LogFormat("网络状态 {0}", statusCode);
        // The new status is stored before GameManager is told, so its handler already sees the new
        // value in NetworkFactory.StatusCode.
        StatusCode = statusCode;
        GameManager.Instance.OnNetworkStatusChanged(statusCode);
    }

    /// <summary>
    /// Posts the form to the web API and hands the body to onSuccess; a failure shows failMessage.
    /// </summary>
    public static IEnumerator SendHttpPost(string path, string failMessage, Dictionary<string, string> form, Action<string> onSuccess)
    {
        using UnityWebRequest webRequest = UnityWebRequest.Post(JavaManager.ApiHost + "/api/" + path, form);
        // The coroutine resumes once the request finishes. The using declaration disposes the
        // request only after PostRequest has read it.
        yield return webRequest.SendWebRequest();
        PostRequest(webRequest, failMessage, onSuccess, null);
    }

    public static void PostRequest(UnityWebRequest webRequest, string failMessage, Action<string> onSuccess, Action<string> onFail)
    {
        // Both a transport failure and an HTTP error status count as failure. The error is logged,
        // failMessage is shown to the player, and onFail gets the error text; SendHttpPost passes
        // null for onFail.
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            Debug.LogFormat("{0}: {1}", failMessage, webRequest.error);
            小提示视图.ShowMessage(failMessage);
            onFail?.Invoke(webRequest.error);
            return;
        }
        // On success, onSuccess receives the response body as text.
        onSuccess(webRequest.downloadHandler.text);
    }
}
