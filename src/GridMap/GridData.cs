using UnityEngine;

namespace GridMap
{
    public enum MoveType : byte
    {
        Walk,
    }

    /// <summary>
    /// One box to fill into the grid: cell x/z, base height y, height in levels, top colour.
    /// </summary>
    public struct GridData
    {
        public byte X;
        public sbyte Y;
        public byte Z;
        public byte Height;
        public Color Color;
        public bool Available;
        public MoveType MoveType;
    }
}
