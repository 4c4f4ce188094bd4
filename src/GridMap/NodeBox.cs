using UnityEngine;

namespace GridMap
{
    /// <summary>
    /// A path node: a box in cell X/Z, based at level Y and Height levels tall.
    /// </summary>
    public class NodeBox
    {
        public byte X;
        public sbyte Y;
        public byte Z;
        public byte Height;
        public bool Available;

        public int Top
        {
            get { return Y + Height; }
        }
    }

    /// <summary>
    /// A face of a box as drawn in the grid mesh.
    /// </summary>
    public class GridRect
    {
        public Color Color;
    }

    /// <summary>
    /// A box as drawn: its top face (UpRect) and the colour it was filled with.
    /// </summary>
    public class GridBox : NodeBox
    {
        public GridRect UpRect = new GridRect();
        public Color OriginColor;

        public GridBox(GridData data)
        {
            X = data.X;
            Y = data.Y;
            Z = data.Z;
            Height = data.Height;
            Available = data.Available;
            OriginColor = data.Color;
            UpRect.Color = data.Color;
        }
    }
}
