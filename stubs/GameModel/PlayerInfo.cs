// Stand-in for the game's hot-fix module (a data object the client creates and fills from JSON).
using System;

namespace GameModel
{
    public enum Job
    {
        None,
        Warrior,
        Mage,
    }

    public class PlayerInfo
    {
        public int Level;
        public string Name;
        public bool Online;
        public Job Job;
        public float Speed;
        public double Score;
        public long Gold;
        public DateTime Login;
    }
}
