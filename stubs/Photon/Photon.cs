// Stand-in for the Photon client library (ExitGames.Client.Photon): own code written from its callers. Messages, listener, and a TCP peer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte { Tcp }

    public enum StatusCode { ExceptionOnConnect = 1023, Connect = 1024, Disconnect = 1025, Exception = 1026, DisconnectByServer = 2041 }

    public enum PeerStateValue { Disconnected, Connecting, Connected, Disconnecting }

    public interface IPhotonPeerListener
    {
        void OnOperationResponse(OperationResponse operationResponse);
        void OnStatusChanged(StatusCode statusCode);
        void OnEvent(EventData eventData);
    }

    public delegate byte[] SerializeMethod(object customObject);
    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    /// <summary>Parameters by byte key; the indexer throws KeyNotFoundException for a missing key.</summary>
    public class ParameterDictionary : IEnumerable<KeyValuePair<byte, object>>
    {
        private readonly Dictionary<byte, object> items;
        public ParameterDictionary() { items = new Dictionary<byte, object>(); }
        public ParameterDictionary(IDictionary<byte, object> source) { items = new Dictionary<byte, object>(source); }
        public object this[byte key] { get => items[key]; set => items[key] = value; }
        public int Count => items.Count;
        public void Add(byte key, object value) => items.Add(key, value);
        public bool TryGetValue(byte key, out object value) => items.TryGetValue(key, out value);
        public bool ContainsKey(byte key) => items.ContainsKey(key);
        public IEnumerator<KeyValuePair<byte, object>> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class EventData
    {
        public byte Code;
        public ParameterDictionary Parameters = new ParameterDictionary();
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public ParameterDictionary Parameters = new ParameterDictionary();
    }

    public class OperationRequest
    {
        public byte OperationCode;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
    }

    /// <summary>
    /// One TCP connection at a time. A background thread connects and reads frames into a queue;
    /// Service() hands the queue (status changes, responses, events, in arrival order) to the listener.
    /// </summary>
    public class PhotonPeer
    {
        private sealed class Link { public TcpClient Client; public NetworkStream Stream; public bool Closed; }

        private readonly IPhotonPeerListener listener;
        private readonly object sync = new object();
        private List<object> queue = new List<object>();
        private Link link;

        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocol) { this.listener = listener; }

        public PeerStateValue PeerState { get; private set; } = PeerStateValue.Disconnected;

        /// <summary>False when the type or the code is already registered.</summary>
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
            => FrameCodec.Register(customType, code, serializeMethod, constructor);

        /// <summary>Starts connecting to "host:port"; false when the address does not parse or a connection is open.</summary>
        public bool Connect(string serverAddress, string applicationName)
        {
            int colon = serverAddress == null ? -1 : serverAddress.LastIndexOf(':');
            if (colon <= 0 || !int.TryParse(serverAddress.Substring(colon + 1), out int port) || port <= 0 || port > System.Net.IPEndPoint.MaxPort) return false;
            string host = serverAddress.Substring(0, colon);
            var l = new Link { Client = new TcpClient { NoDelay = true } };
            lock (sync)
            {
                if (PeerState != PeerStateValue.Disconnected) return false;
                link = l;
                PeerState = PeerStateValue.Connecting;
            }
            new Thread(() => Run(l, host, port)) { IsBackground = true, Name = "PhotonPeer reader" }.Start();
            return true;
        }

        private void Run(Link l, string host, int port)
        {
            try { l.Client.Connect(host, port); l.Stream = l.Client.GetStream(); }
            catch (Exception)
            {
                lock (sync) { if (l.Closed) return; Close(l); queue.Add(StatusCode.ExceptionOnConnect); queue.Add(StatusCode.Disconnect); }
                return;
            }
            lock (sync)
            {
                if (l.Closed) return;
                PeerState = PeerStateValue.Connected;
                queue.Add(StatusCode.Connect);
            }
            try
            {
                object message;
                while ((message = FrameCodec.ReadMessage(l.Stream)) != null)
                    lock (sync) { if (l.Closed) return; queue.Add(message); }
            }
            catch (Exception) { }
            lock (sync) { if (l.Closed) return; Close(l); queue.Add(StatusCode.DisconnectByServer); queue.Add(StatusCode.Disconnect); }
        }

        // Called under sync: closes the link, and the peer with it if the link is the current one.
        private void Close(Link l)
        {
            l.Closed = true;
            try { l.Client.Close(); } catch (Exception) { }
            if (link == l) { link = null; PeerState = PeerStateValue.Disconnected; }
        }

        /// <summary>Closes the connection; the listener gets Disconnect from the next Service().</summary>
        public void Disconnect()
        {
            lock (sync)
            {
                if (link == null) return;
                Close(link);
                queue.Add(StatusCode.Disconnect);
            }
        }

        /// <summary>Sends one request frame; false when not connected or the write fails.</summary>
        public bool SendOperation(byte operationCode, Dictionary<byte, object> parameters)
        {
            Link l = link;
            if (l == null || PeerState != PeerStateValue.Connected) return false;
            var request = new OperationRequest { OperationCode = operationCode, Parameters = parameters ?? new Dictionary<byte, object>() };
            try { lock (l) FrameCodec.WriteRequest(l.Stream, request); return true; }
            catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException || e is InvalidOperationException) { return false; }
        }

        /// <summary>Hands what has arrived so far to the listener, one at a time, on the calling thread; what a
        /// throwing listener leaves stays queued for the next call.</summary>
        public void Service()
        {
            while (true)
            {
                object item;
                lock (sync) { if (queue.Count == 0) return; item = queue[0]; queue.RemoveAt(0); }
                if (item is StatusCode status) listener.OnStatusChanged(status);
                else if (item is OperationResponse response) listener.OnOperationResponse(response);
                else if (item is EventData eventData) listener.OnEvent(eventData);
            }
        }
    }
}
