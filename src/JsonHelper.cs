/*
 * Pretty-prints JSON text in one pass, adding newlines and four-space indentation around brackets
 * and commas. It tracks whether the scanner is inside a string, so those characters are copied
 * unchanged.
 */
using System;
using System.Text;
using System.Linq;

class JsonHelper
{
    private const string INDENT_STRING = "    ";

    public static string FormatJson(string str)
    {
        var indent = 0;
        var quoted = false;
        var sb = new StringBuilder();
        for (var i = 0; i < str.Length; i++)
        {
            var ch = str[i];
            switch (ch)
            {
                case '{':
                case '[':
                    sb.Append(ch);
                    if (!quoted)
                    {
                        sb.AppendLine();
                        // Opening bracket: newline, then indent one level deeper; for example
                        // {"a":1} becomes three lines: {, then four spaces plus "a": 1, then }.
                        Enumerable.Range(0, ++indent).ForEach(item => sb.Append(INDENT_STRING));
                    }
                    break;

                case '}':
                case ']':
                    if (!quoted)
                    {
                        sb.AppendLine();
                        // Closing bracket goes on its own line one level shallower; more closers
                        // than openers drive indent negative and Enumerable.Range throws.
                        Enumerable.Range(0, --indent).ForEach(item => sb.Append(INDENT_STRING));
                    }
                    sb.Append(ch);
                    break;

                case '"':
                    sb.Append(ch);
                    bool escaped = false;
                    var index = i;
                    // Counts the backslashes just before the quote: an odd count marks it escaped,
                    // so \" inside a string doesn't end it, while \\" does.
                    while (index > 0 && str[--index] == '\\')
                        escaped = !escaped;
                    if (!escaped)
                        quoted = !quoted;
                    break;

                case ',':
                    sb.Append(ch);
                    if (!quoted)
                    {
                        sb.AppendLine();
                        Enumerable.Range(0, indent).ForEach(item => sb.Append(INDENT_STRING));
                    }
                    break;

                case ':':
                    sb.Append(ch);
                    if (!quoted)
                        sb.Append(" ");
                    break;

                default:
                    sb.Append(ch);
                    break;
            }
        }
        return sb.ToString();
    }

}
