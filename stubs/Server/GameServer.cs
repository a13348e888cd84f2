// Stand-in for the game server (no game rules): records each operation and answers with the messages data.json lists for it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>An operation as the server saw it: the OperationCode or OperationEventCode name and the arguments by key.</summary>
    public class ReceivedOperation
    {
        public ReceivedOperation(string name, object[] args) { Name = name; Args = args; }
        public string Name { get; }
        public object[] Args { get; }
        public override string ToString() => Args.Length == 0 ? Name : Name + " " + string.Join(", ", Args.Select(DataValues.Format));
    }

    /// <summary>
    /// TCP on 127.0.0.1, one thread a client, speaking the Photon stand-in's frames. data.json "replies" maps an
    /// operation name to the messages sent back in order: {"response": code, "debug": text, "params": {…}},
    /// {"event": EventCode name, "params": {…}} or {"sub": SubEventCode name, "params": {…}}.
    /// </summary>
    public sealed class GameServer : IDisposable
    {
        private sealed class Reply { public short? ReturnCode; public string Debug; public byte EventCode; public Dictionary<byte, object> Params; }

        private readonly Dictionary<string, List<Reply>> replies = new Dictionary<string, List<Reply>>();
        private readonly List<ReceivedOperation> received = new List<ReceivedOperation>();
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;

        /// <summary>Reads every reply up front, so a mistake in the data throws here. Port 0 picks a free port at Start.</summary>
        public GameServer(JObject data, int port = 5055)
        {
            NetworkFactory.RegisterTypes();
            Port = port;
            if (data?["replies"] is JObject all)
                foreach (var op in all.Properties())
                    replies[op.Name] = op.Value.Select(m => ParseReply((JObject)m)).ToList();
        }

        public int Port { get; private set; }

        /// <summary>A snapshot of the operations received so far, in order.</summary>
        public List<ReceivedOperation> Received { get { lock (received) return new List<ReceivedOperation>(received); } }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "GameServer accept" }.Start();
        }

        public void Dispose()
        {
            listener?.Stop();
            lock (clients) foreach (var client in clients) client.Close();
        }

        private static Reply ParseReply(JObject m)
        {
            var parameters = DataValues.Table(m["params"] as JObject);
            if (m["response"] != null)
                return new Reply { ReturnCode = checked((short)DataValues.Number(m["response"])), Debug = (string)m["debug"], Params = parameters };
            if (m["event"] != null)
                return new Reply { EventCode = checked((byte)DataValues.EventCodeOf(m["event"], nameof(EventCode))), Params = parameters };
            if (m["sub"] != null)
            {
                parameters[(byte)ParameterCode.SubOperationCode] = checked((short)DataValues.EventCodeOf(m["sub"], nameof(SubEventCode), nameof(SubEventCode_Hongang)));
                return new Reply { EventCode = (byte)EventCode.SubEvent, Params = parameters };
            }
            throw new FormatException("data.json at " + m.Path + ": a reply needs \"response\", \"event\" or \"sub\"");
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    client.NoDelay = true;
                    lock (clients) clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true, Name = "GameServer client" }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                object message;
                while ((message = FrameCodec.ReadMessage(stream)) != null)
                    if (message is OperationRequest request) Handle(stream, request);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) { }
            catch (Exception e) { Console.WriteLine("game server: " + e.Message); }
            finally
            {
                lock (clients) clients.Remove(client);
                client.Close();
            }
        }

        private void Handle(Stream stream, OperationRequest request)
        {
            var parameters = new Dictionary<byte, object>(request.Parameters);
            string name;
            if (request.OperationCode == (byte)OperationCode.OperationEvent
                && parameters.TryGetValue((byte)ParameterCode.SubOperationCode, out object sub) && sub is short code)
            {
                parameters.Remove((byte)ParameterCode.SubOperationCode);
                name = DataValues.NameOf(code, typeof(OperationEventCode), typeof(OperationEventCode_Hongang));
            }
            else
            {
                name = DataValues.NameOf(request.OperationCode, typeof(OperationCode));
            }
            var op = new ReceivedOperation(name, parameters.OrderBy(p => p.Key).Select(p => p.Value).ToArray());
            lock (received) received.Add(op);
            Console.WriteLine(op);

            if (!replies.TryGetValue(name, out var list)) return;
            foreach (var reply in list)
            {
                if (reply.ReturnCode.HasValue)
                    FrameCodec.WriteResponse(stream, new OperationResponse
                    {
                        OperationCode = request.OperationCode, ReturnCode = reply.ReturnCode.Value,
                        DebugMessage = reply.Debug, Parameters = new ParameterDictionary(reply.Params),
                    });
                else
                    FrameCodec.WriteEvent(stream, new EventData { Code = reply.EventCode, Parameters = new ParameterDictionary(reply.Params) });
            }
        }
    }
}
