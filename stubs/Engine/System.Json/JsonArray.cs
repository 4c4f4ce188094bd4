// Stand-in for System.Json's JsonArray (the Mono/Silverlight System.Json library is not on .NET 10).
using System.Collections.Generic;
using System.Text;

namespace System.Json
{
    public class JsonArray : JsonValue
    {
        readonly List<JsonValue> list = new List<JsonValue>();

        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Get only; System.Json's JsonArray indexer also sets, and it has full
        /// IList&lt;JsonValue&gt; members.
        /// </summary>
        public JsonValue this[int index]
        {
            get { return list[index]; }
        }

        public void Add(JsonValue item)
        {
            list.Add(item);
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                Write(sb, list[i]);
            }
            sb.Append(']');
        }
    }
}
