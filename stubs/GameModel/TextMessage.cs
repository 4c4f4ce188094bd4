// Stand-in for the game's hot-fix module (a message holding one UTF-8 text).
using System.Text;

namespace GameModel
{
    public class TextMessage
    {
        public string Text;

        public void ReadFrom(byte[] data, int startIndex, int length)
        {
            Text = Encoding.UTF8.GetString(data, startIndex, length);
        }

        public override string ToString()
        {
            return "{\"Text\":" + System.Text.Json.JsonSerializer.Serialize(Text) + "}";
        }
    }
}
