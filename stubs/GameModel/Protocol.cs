// Stand-in for the game's hot-fix module (opcodes of the sample game server protocol).
namespace Proto.GameModel
{
    public enum ClientMethod : short
    {
        Welcome = 1,
        Echo = 2,
        RawData = 3,
        Pong = 4,
    }

    public enum ServerMethod : short
    {
        Say = 100,
        Ping = 101,
    }
}
