using System;

namespace GridMap
{
    /// <summary>
    /// Grid coordinate: cell x and z, and y the base height of a box in that cell.
    /// </summary>
    public struct IntVector3 : IEquatable<IntVector3>
    {
        public int x;
        public int y;
        public int z;

        /// <summary>
        /// Marks a coordinate as unset; no cell lies there.
        /// </summary>
        public static readonly IntVector3 Default = new IntVector3(int.MinValue, int.MinValue, int.MinValue);
        public static readonly IntVector3 Zero = new IntVector3(0, 0, 0);

        public IntVector3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public bool Equals(IntVector3 other)
        {
            return x == other.x && y == other.y && z == other.z;
        }

        public override bool Equals(object obj)
        {
            return obj is IntVector3 && Equals((IntVector3)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z);
        }

        public static bool operator ==(IntVector3 a, IntVector3 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(IntVector3 a, IntVector3 b)
        {
            return !a.Equals(b);
        }
    }
}
