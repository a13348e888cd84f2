// The game's shared protocol library (own code): mapping of parameter dictionaries to objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Hope.Common.Protocol
{
    /// <summary>
    /// Marks a property filled from the parameter dictionary entry with key Code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NetworkDataMemberAttribute : Attribute
    {
        public byte Code { get; set; }
    }

    public static class NetworkDataContract<T>
    {
        private static readonly (PropertyInfo Property, byte Code)[] Members = typeof(T)
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Select(p => (Property: p, Attribute: p.GetCustomAttribute<NetworkDataMemberAttribute>()))
            .Where(m => m.Attribute != null && m.Property.CanWrite)
            .Select(m => (m.Property, m.Attribute.Code))
            .ToArray();

        /// <summary>
        /// Sets every attributed property whose code is in data to the value stored there, as it is (the
        /// wire keeps exact types); properties without an entry keep their value. Returns target.
        /// </summary>
        public static T Deserialize(Dictionary<byte, object> data, T target)
        {
            if (data == null || target == null)
            {
                return target;
            }
            foreach (var (property, code) in Members)
            {
                if (data.TryGetValue(code, out object value))
                {
                    property.SetValue(target, value);
                }
            }
            return target;
        }
    }

    /// <summary>
    /// A config entry of the web API, read from JSON.
    /// </summary>
    public class AnnouncementObject
    {
        public string title { get; set; }
        public string content { get; set; }
    }
}
