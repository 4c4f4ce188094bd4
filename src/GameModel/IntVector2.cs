using System;

namespace GameModel
{
    /// <summary>
    /// Integer 2D coordinate, usable as a dictionary key.
    /// </summary>
    public struct IntVector2 : IEquatable<IntVector2>
    {
        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public bool Equals(IntVector2 other)
        {
            return x == other.x && y == other.y;
        }

        public override bool Equals(object obj)
        {
            return obj is IntVector2 && Equals((IntVector2)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y);
        }

        public static bool operator ==(IntVector2 a, IntVector2 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(IntVector2 a, IntVector2 b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }
}
