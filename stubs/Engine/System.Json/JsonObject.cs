// Stand-in for System.Json's JsonObject (the Mono/Silverlight System.Json library is not on .NET 10).
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace System.Json
{
    public class JsonObject : JsonValue, IEnumerable<KeyValuePair<string, JsonValue>>
    {
        /// <summary>
        /// Keys are not sorted here: enumeration and Write follow Dictionary order, whereas Mono's
        /// System.Json JsonObject keeps a SortedDictionary.
        /// </summary>
        readonly Dictionary<string, JsonValue> map = new Dictionary<string, JsonValue>();

        public override JsonValue this[string key]
        {
            get { return map[key]; }
            set { map[key] = value; }
        }

        public bool ContainsKey(string key)
        {
            return map.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator()
        {
            return map.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return map.GetEnumerator();
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            var first = true;
            foreach (var pair in map)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                Write(sb, pair.Value);
            }
            sb.Append('}');
        }
    }
}
