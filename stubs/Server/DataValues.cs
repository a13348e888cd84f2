// Stand-in for the game server (no game rules): turns the typed values of data.json into wire values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Hope.Common.Code;
using Hope.Common.Model;
using MongoDB.Bson;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>
    /// JSON string → string, true/false → bool, integer → int, other number → double, array → object[],
    /// object → Dictionary&lt;byte, object&gt; (keys: a number, a ParameterCode name, or "Type.Member" of a
    /// Hope.Common code set), and one-key wrappers: $byte, $short, $long, $float, $double, $oid, $unit,
    /// $date, $bytes. Wherever a number is expected, "Type.Member" (e.g. "QualityTypeCode.绿") gives that
    /// member's value.
    /// </summary>
    public static class DataValues
    {
        private static readonly Dictionary<string, Type> CodeTypes = typeof(OperationCode).Assembly.GetTypes()
            .Where(t => t.Namespace != null && t.Namespace.StartsWith("Hope.Common") && (t.IsEnum || (t.IsAbstract && t.IsSealed)))
            .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

        public static object Value(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Null: return null;
                case JTokenType.String: return (string)token;
                case JTokenType.Boolean: return (bool)token;
                case JTokenType.Integer: return checked((int)(long)token);
                case JTokenType.Float: return (double)token;
                case JTokenType.Array: return token.Select(Value).ToArray();
                case JTokenType.Object:
                    var obj = (JObject)token;
                    var first = obj.Properties().FirstOrDefault();
                    if (obj.Count == 1 && first.Name.StartsWith("$")) return Wrapped(first.Name, first.Value);
                    return Table(obj);
                default: throw Error(token, "unsupported value");
            }
        }

        public static Dictionary<byte, object> Table(JObject obj)
        {
            var table = new Dictionary<byte, object>();
            if (obj != null)
                foreach (var p in obj.Properties()) table[Key(p.Name, p)] = Value(p.Value);
            return table;
        }

        private static object Wrapped(string kind, JToken v)
        {
            try
            {
                switch (kind)
                {
                    case "$byte": return checked((byte)Number(v));
                    case "$short": return checked((short)Number(v));
                    case "$long": return Number(v);
                    case "$float": return (float)v;
                    case "$double": return (double)v;
                    case "$oid": return new ObjectId((string)v);
                    case "$unit": return new BattleUnitId((BattleCamp)checked((byte)Number(v[0])), checked((short)Number(v[1])));
                    case "$date": return DateTime.Parse((string)v, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    case "$bytes": return ((JObject)v).Properties().ToDictionary(p => Key(p.Name, p), p => checked((byte)Number(p.Value)));
                }
            }
            catch (Exception e) when (!(e is FormatException && e.Message.StartsWith("data.json"))) { throw Error(v, kind + ": " + e.Message); }
            throw Error(v, "unknown wrapper " + kind);
        }

        /// <summary>A number, or "Type.Member" of a Hope.Common enum or constant set.</summary>
        public static long Number(JToken v)
            => v.Type == JTokenType.Integer ? (long)v : Code((string)v) ?? throw Error(v, "no code named " + v);

        /// <summary>"Type.Member" → its value; a plain name is looked up in the given types in turn; null if none has it.</summary>
        public static long? Code(string name, params string[] types)
        {
            int dot = name.IndexOf('.');
            if (dot > 0) types = new[] { name.Substring(0, dot) };
            string member = dot > 0 ? name.Substring(dot + 1) : name;
            foreach (string typeName in types)
            {
                if (!CodeTypes.TryGetValue(typeName, out Type type)) continue;
                if (type.IsEnum && Enum.GetNames(type).Contains(member)) return Convert.ToInt64(Enum.Parse(type, member));
                var field = type.GetField(member, BindingFlags.Public | BindingFlags.Static);
                if (field != null) return Convert.ToInt64(field.GetValue(null));
            }
            return null;
        }

        /// <summary>A dictionary key: a number, a ParameterCode member name, or "Type.Member".</summary>
        public static byte Key(string name, JToken at)
        {
            if (byte.TryParse(name, out byte b)) return b;
            long? code = Code(name, nameof(ParameterCode));
            if (code == null) throw Error(at, "no key named " + name);
            return checked((byte)code.Value);
        }

        /// <summary>An event or sub-event code: a number or a member name of one of the given types.</summary>
        public static long EventCodeOf(JToken v, params string[] types)
            => v.Type == JTokenType.Integer ? (long)v : Code((string)v, types) ?? throw Error(v, "no " + string.Join("/", types) + " named " + v);

        /// <summary>The member name of value in the first type that has it, else the number.</summary>
        public static string NameOf(long value, params Type[] types)
        {
            foreach (Type type in types)
            {
                object member = Enum.ToObject(type, value);
                if (Enum.IsDefined(type, member)) return member.ToString();
            }
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>How a received argument is printed: ids as hex, lists in brackets, tables in braces.</summary>
        public static string Format(object value)
        {
            switch (value)
            {
                case null: return "null";
                case string s: return s;
                case System.Collections.IDictionary d: return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => k + ": " + Format(d[k]))) + "}";
                case System.Collections.IList list: return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        private static FormatException Error(JToken at, string message)
            => new FormatException("data.json at " + (at?.Path ?? "?") + ": " + message);
    }
}
