// Stand-in for System.Json's JsonPrimitive (the Mono/Silverlight System.Json library is not on .NET 10).
using System.Globalization;
using System.Text;

namespace System.Json
{
    public class JsonPrimitive : JsonValue
    {
        /// <summary>
        /// Holds only a string, int, long, double or bool; System.Json's JsonPrimitive also takes
        /// decimal, float, char, DateTime and more.
        /// </summary>
        object value;

        public JsonPrimitive(string value)
        {
            this.value = value;
        }

        public JsonPrimitive(int value)
        {
            this.value = value;
        }

        public JsonPrimitive(long value)
        {
            this.value = value;
        }

        public JsonPrimitive(double value)
        {
            this.value = value;
        }

        public JsonPrimitive(bool value)
        {
            this.value = value;
        }

        public object Value
        {
            get { return value; }
        }

        public override string ToString()
        {
            return value as string ?? base.ToString();
        }

        internal override void Write(StringBuilder sb)
        {
            if (value is string)
            {
                WriteString(sb, (string)value);
            }
            else if (value is bool)
            {
                sb.Append((bool)value ? "true" : "false");
            }
            else if (value is double)
            {
                sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else
            {
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }
    }
}
