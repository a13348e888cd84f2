// Stand-in for the Photon client library (ExitGames.Client.Photon), own code written from its callers: the frame codec both ends speak.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// A frame is an int32 length and a payload: a kind byte (request, response, event), the code, and for a
    /// response the return code and debug message, then the parameters. Every value carries a type tag, so it
    /// is read back as the exact type it was written as (enums travel as their underlying integral type; any
    /// array or IList other than byte[] travels as object[]).
    /// </summary>
    public static class FrameCodec
    {
        private enum Kind : byte { Request = 1, Response = 2, Event = 3 }
        private enum Tag : byte { Null, Byte, Bool, Short, Int, Long, Float, Double, String, DateTime, Bytes, Array, Dictionary, ByteDictionary, Custom }

        private static readonly object sync = new object();
        private static readonly Dictionary<Type, (byte Code, SerializeMethod Serialize)> byType = new Dictionary<Type, (byte, SerializeMethod)>();
        private static readonly Dictionary<byte, DeserializeMethod> byCode = new Dictionary<byte, DeserializeMethod>();

        internal static bool Register(Type type, byte code, SerializeMethod serialize, DeserializeMethod deserialize)
        {
            lock (sync)
            {
                if (byType.ContainsKey(type) || byCode.ContainsKey(code)) return false;
                byType[type] = (code, serialize);
                byCode[code] = deserialize;
                return true;
            }
        }

        public static void WriteRequest(Stream stream, OperationRequest request)
            => WriteFrame(stream, w => { w.Write((byte)Kind.Request); w.Write(request.OperationCode); WriteTable(w, request.Parameters); });

        public static void WriteResponse(Stream stream, OperationResponse response)
            => WriteFrame(stream, w =>
            {
                w.Write((byte)Kind.Response); w.Write(response.OperationCode); w.Write(response.ReturnCode);
                WriteValue(w, response.DebugMessage); WriteTable(w, response.Parameters);
            });

        public static void WriteEvent(Stream stream, EventData eventData)
            => WriteFrame(stream, w => { w.Write((byte)Kind.Event); w.Write(eventData.Code); WriteTable(w, eventData.Parameters); });

        /// <summary>The next message (OperationRequest, OperationResponse or EventData); null at the end of the stream.</summary>
        public static object ReadMessage(Stream stream)
        {
            byte[] head = ReadExactly(stream, 4, true);
            if (head == null) return null;
            int length = BitConverter.ToInt32(head, 0);
            if (length < 2) throw new InvalidDataException("Photon stand-in: bad frame length " + length);
            using var r = new BinaryReader(new MemoryStream(ReadExactly(stream, length, false)), Encoding.UTF8);
            var kind = (Kind)r.ReadByte();
            byte code = r.ReadByte();
            switch (kind)
            {
                case Kind.Request: return new OperationRequest { OperationCode = code, Parameters = ReadTable(r) };
                case Kind.Response:
                    short returnCode = r.ReadInt16();
                    string debug = (string)ReadValue(r);
                    return new OperationResponse { OperationCode = code, ReturnCode = returnCode, DebugMessage = debug, Parameters = new ParameterDictionary(ReadTable(r)) };
                case Kind.Event: return new EventData { Code = code, Parameters = new ParameterDictionary(ReadTable(r)) };
                default: throw new InvalidDataException("Photon stand-in: unknown message kind " + (byte)kind);
            }
        }

        // The payload is built first, so a value that cannot be written throws before anything is sent.
        private static void WriteFrame(Stream stream, Action<BinaryWriter> body)
        {
            var buffer = new MemoryStream();
            using (var w = new BinaryWriter(buffer, Encoding.UTF8, true)) { w.Write(0); body(w); }
            byte[] frame = buffer.ToArray();
            BitConverter.GetBytes(frame.Length - 4).CopyTo(frame, 0);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        private static byte[] ReadExactly(Stream stream, int count, bool endAllowed)
        {
            var bytes = new byte[count];
            int done = 0;
            while (done < count)
            {
                int n = stream.Read(bytes, done, count - done);
                if (n == 0)
                {
                    if (done == 0 && endAllowed) return null;
                    throw new EndOfStreamException("Photon stand-in: connection ended inside a frame");
                }
                done += n;
            }
            return bytes;
        }

        private static void WriteTable(BinaryWriter w, IEnumerable<KeyValuePair<byte, object>> table)
        {
            var entries = new List<KeyValuePair<byte, object>>(table ?? new Dictionary<byte, object>());
            w.Write(entries.Count);
            foreach (var entry in entries) { w.Write(entry.Key); WriteValue(w, entry.Value); }
        }

        private static Dictionary<byte, object> ReadTable(BinaryReader r)
        {
            int count = r.ReadInt32();
            var table = new Dictionary<byte, object>(count);
            for (int i = 0; i < count; i++) { byte key = r.ReadByte(); table[key] = ReadValue(r); }
            return table;
        }

        private static void WriteValue(BinaryWriter w, object value)
        {
            if (value is Enum) value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            switch (value)
            {
                case null: w.Write((byte)Tag.Null); return;
                case byte v: w.Write((byte)Tag.Byte); w.Write(v); return;
                case bool v: w.Write((byte)Tag.Bool); w.Write(v); return;
                case short v: w.Write((byte)Tag.Short); w.Write(v); return;
                case int v: w.Write((byte)Tag.Int); w.Write(v); return;
                case long v: w.Write((byte)Tag.Long); w.Write(v); return;
                case float v: w.Write((byte)Tag.Float); w.Write(v); return;
                case double v: w.Write((byte)Tag.Double); w.Write(v); return;
                case string v: w.Write((byte)Tag.String); w.Write(v); return;
                case DateTime v: w.Write((byte)Tag.DateTime); w.Write(v.Ticks); w.Write((byte)v.Kind); return;
                case byte[] v: w.Write((byte)Tag.Bytes); w.Write(v.Length); w.Write(v); return;
                case Dictionary<byte, object> v: w.Write((byte)Tag.Dictionary); WriteTable(w, v); return;
                case Dictionary<byte, byte> v:
                    w.Write((byte)Tag.ByteDictionary); w.Write(v.Count);
                    foreach (var entry in v) { w.Write(entry.Key); w.Write(entry.Value); }
                    return;
                // Photon itself reads an int[] or string[] back as the same typed array and also
                // carries Hashtable and other generic dictionaries; here every IList comes back as
                // object[], and only the two byte-keyed dictionary shapes above are written
                // directly, so any other collection type goes to the custom lookup and throws
                // unless it was registered.
                case IList v:
                    w.Write((byte)Tag.Array); w.Write(v.Count);
                    foreach (object item in v) WriteValue(w, item);
                    return;
            }
            (byte Code, SerializeMethod Serialize) custom;
            lock (sync)
                if (!byType.TryGetValue(value.GetType(), out custom))
                    throw new NotSupportedException("Photon stand-in: cannot send a value of type " + value.GetType().FullName + " (not a wire type, not registered with PhotonPeer.RegisterType)");
            byte[] bytes = custom.Serialize(value);
            w.Write((byte)Tag.Custom); w.Write(custom.Code); w.Write(bytes.Length); w.Write(bytes);
        }

        private static object ReadValue(BinaryReader r)
        {
            var tag = (Tag)r.ReadByte();
            switch (tag)
            {
                case Tag.Null: return null;
                case Tag.Byte: return r.ReadByte();
                case Tag.Bool: return r.ReadBoolean();
                case Tag.Short: return r.ReadInt16();
                case Tag.Int: return r.ReadInt32();
                case Tag.Long: return r.ReadInt64();
                case Tag.Float: return r.ReadSingle();
                case Tag.Double: return r.ReadDouble();
                case Tag.String: return r.ReadString();
                case Tag.DateTime: long ticks = r.ReadInt64(); return new DateTime(ticks, (DateTimeKind)r.ReadByte());
                case Tag.Bytes: return r.ReadBytes(r.ReadInt32());
                case Tag.Dictionary: return ReadTable(r);
                case Tag.ByteDictionary:
                    int count = r.ReadInt32();
                    var bytes = new Dictionary<byte, byte>(count);
                    for (int i = 0; i < count; i++) { byte key = r.ReadByte(); bytes[key] = r.ReadByte(); }
                    return bytes;
                case Tag.Array:
                    var items = new object[r.ReadInt32()];
                    for (int i = 0; i < items.Length; i++) items[i] = ReadValue(r);
                    return items;
                case Tag.Custom:
                    byte code = r.ReadByte();
                    byte[] data = r.ReadBytes(r.ReadInt32());
                    DeserializeMethod deserialize;
                    lock (sync)
                        if (!byCode.TryGetValue(code, out deserialize))
                            throw new InvalidDataException("Photon stand-in: received custom type code " + code + ", not registered with PhotonPeer.RegisterType");
                    return deserialize(data);
                default: throw new InvalidDataException("Photon stand-in: unknown value tag " + (byte)tag);
            }
        }
    }
}
