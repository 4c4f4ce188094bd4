// Stand-in for the game's hot-fix module (entry point the client runs after loading the module).
using System.Text;
using UnityEngine;
using Proto.GameModel;

namespace GameModel
{
    public class GameMain
    {
        public static void Start()
        {
            GameApplication app = GameApplication.Instance;
            app.OnShowMessageBox = (message, ok, cancel, okText) =>
            {
                Debug.Log("MessageBox: " + message);
            };
            app.OnMainSocketConnected = () =>
            {
                Send(ServerMethod.Say, new TextMessage { Text = "hello from the module" });
                Send(ServerMethod.Ping, null);
            };
            string ip = (string)app.BaseConfig["GameServerIP"];
            int port = (int)app.BaseConfig["GameServerPort"];
            app.TryConnect(ip, port);
            app.HideLoadingMask();
        }

        static void Send(ServerMethod method, TextMessage message)
        {
            GameApplication app = GameApplication.Instance;
            app.MainSocketClient.Send((short)method, message == null ? null : Encoding.UTF8.GetBytes(message.Text));
            if (app.OnSendMessage != null)
                app.OnSendMessage(method.ToString(), message);
        }
    }
}
