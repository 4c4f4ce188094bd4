// Stand-in for System.Json's JsonArray (the Mono/Silverlight System.Json library is not on .NET 10).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace System.Json
{
    public class JsonArray : JsonValue, IEnumerable<JsonValue>
    {
        readonly List<JsonValue> list = new List<JsonValue>();

        public override int Count
        {
            get { return list.Count; }
        }

        public override JsonValue this[int index]
        {
            get { return list[index]; }
            set { list[index] = value; }
        }

        public void Add(JsonValue item)
        {
            list.Add(item);
        }

        public IEnumerator<JsonValue> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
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
