using System.Collections.Generic;
using UnityEngine;

namespace GridMap
{
    /// <summary>
    /// A column of the grid: the boxes stacked at X/Z, ordered by base height.
    /// </summary>
    public class GridCell
    {
        public readonly byte X;
        public readonly byte Z;
        public readonly List<NodeBox> Boxes = new List<NodeBox>();
        readonly PathGridMesh grid;

        public GridCell(PathGridMesh grid, byte x, byte z)
        {
            this.grid = grid;
            X = x;
            Z = z;
        }

        /// <summary>
        /// The box based at level y, or null.
        /// </summary>
        public NodeBox GetBox(int y)
        {
            foreach (var box in Boxes)
            {
                if (box.Y == y)
                    return box;
            }
            return null;
        }

        /// <summary>
        /// Adds a box; a box already based at the same level is replaced.
        /// </summary>
        public void Add(NodeBox box)
        {
            int index = 0;
            while (index < Boxes.Count && Boxes[index].Y < box.Y)
                index++;
            if (index < Boxes.Count && Boxes[index].Y == box.Y)
                Boxes[index] = box;
            else
                Boxes.Insert(index, box);
        }

        /// <summary>
        /// Free levels above the box's top up to the next box in the stack (negative when they overlap).
        /// </summary>
        public int SpaceAbove(NodeBox box)
        {
            int index = Boxes.IndexOf(box);
            if (index < 0 || index + 1 >= Boxes.Count)
                return int.MaxValue;
            return Boxes[index + 1].Y - box.Top;
        }

        /// <summary>
        /// World position of the cell's centre on the top of its highest box.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                int top = Boxes.Count == 0 ? 0 : int.MinValue;
                foreach (var box in Boxes)
                {
                    if (box.Top > top)
                        top = box.Top;
                }
                return grid.transform.TransformPoint(new Vector3((X + 0.5f) * grid.Size, top * grid.Size, (Z + 0.5f) * grid.Size));
            }
        }
    }
}
