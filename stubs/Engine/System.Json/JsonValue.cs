// Stand-in for System.Json's JsonValue (the Mono/Silverlight System.Json library is not on .NET 10).
using System.Globalization;
using System.Text;

namespace System.Json
{
    /// <summary>
    /// There is no Parse or Load here, so JSON can be written but not read; System.Json's JsonValue
    /// has both.
    /// </summary>
    public abstract class JsonValue
    {
        public virtual JsonValue this[string key]
        {
            get { throw new InvalidOperationException(GetType().Name + " has no string indexer"); }
            set { throw new InvalidOperationException(GetType().Name + " has no string indexer"); }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal abstract void Write(StringBuilder sb);

        internal static void Write(StringBuilder sb, JsonValue value)
        {
            if (value == null)
            {
                sb.Append("null");
            }
            else
            {
                value.Write(sb);
            }
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        static object PrimitiveValue(JsonValue value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            return ((JsonPrimitive)value).Value;
        }

        /// <summary>
        /// Only int, bool and string conversions exist here; System.Json also converts to long,
        /// double, decimal and other types.
        /// </summary>
        public static explicit operator int(JsonValue value)
        {
            return Convert.ToInt32(PrimitiveValue(value), CultureInfo.InvariantCulture);
        }

        public static explicit operator bool(JsonValue value)
        {
            return Convert.ToBoolean(PrimitiveValue(value), CultureInfo.InvariantCulture);
        }

        public static explicit operator string(JsonValue value)
        {
            if (value == null)
            {
                return null;
            }
            return Convert.ToString(PrimitiveValue(value), CultureInfo.InvariantCulture);
        }
    }
}
