// Stand-in for the game's hot-fix module (handlers for the game server's messages, by ClientMethod name).
using System.Text;
using UnityEngine;

namespace GameModel
{
    public class CommandHandle
    {
        public static void Welcome(TextMessage message)
        {
            Debug.Log("Welcome: " + message.Text);
        }

        public static void Echo(TextMessage message)
        {
            Debug.Log("Echo: " + message.Text);
        }

        public static void RawData(byte[] data, int startIndex, int length)
        {
            Debug.Log("RawData: " + length + " bytes: " + Encoding.UTF8.GetString(data, startIndex, length));
        }

        public static void Pong()
        {
            Debug.Log("Pong");
        }
    }
}
