using System;
using System.Collections.Generic;
using UnityEngine;

namespace GridMap
{
    /// <summary>
    /// Grid of stacked boxes: draws the box tops as one mesh (with a collider for picking), colours
    /// selections and finds walkable paths between boxes.
    /// </summary>
    public class PathGridMesh : MonoBehaviour
    {
        /// <summary>
        /// Highest step (in levels) a walker can climb up or down between neighbouring boxes.
        /// </summary>
        public const int ClimbHeight = 1;

        public byte Length;
        public byte Width;
        public float Size = 1;
        public byte BlockSizeSqrt;
        public byte BlockLengthSize;
        public byte BlockWidthSize;
        public Camera CurrentCamera;
        public int layerMask = -1;

        int selectLength = 1;
        int selectWidth = 1;
        int selectHeight = 1;
        GridCell[,] cells;
        Mesh mesh;
        MeshCollider meshCollider;
        readonly List<GridBox> meshBoxes = new List<GridBox>();
        bool geometryChanged = true;
        bool colorsChanged;

        static readonly int[,] directions = { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 }, { 1, 1 }, { 1, -1 }, { -1, 1 }, { -1, -1 } };

        /// <summary>
        /// Size of what is selected: a length x width footprint that must fit in the grid from the
        /// selected cell, and height, the free levels a box needs above its top to be stood on.
        /// </summary>
        public void SetSelectSize(int length, int width, int height)
        {
            selectLength = length;
            selectWidth = width;
            selectHeight = height;
        }

        public void InitializeCells()
        {
            cells = new GridCell[Length, Width];
            for (int x = 0; x < Length; x++)
            {
                for (int z = 0; z < Width; z++)
                    cells[x, z] = new GridCell(this, (byte)x, (byte)z);
            }
            geometryChanged = true;
        }

        public GridCell GetCell(int x, int z)
        {
            if (cells == null || x < 0 || z < 0 || x >= Length || z >= Width)
                return null;
            return cells[x, z];
        }

        /// <summary>
        /// Adds a box to the stack of its cell.
        /// </summary>
        public void Fill(GridData data)
        {
            GridCell cell = GetCell(data.X, data.Z);
            if (cell == null)
                return;
            cell.Add(new GridBox(data));
            geometryChanged = true;
        }

        /// <summary>
        /// Builds the mesh anew: a quad on the top of every box, coloured by its UpRect.
        /// </summary>
        public void RegenerateMesh()
        {
            var filter = GetComponent<MeshFilter>();
            if (filter == null)
                filter = gameObject.AddComponent<MeshFilter>();
            meshCollider = GetComponent<MeshCollider>();
            if (meshCollider == null)
                meshCollider = gameObject.AddComponent<MeshCollider>();
            if (mesh == null)
                mesh = new Mesh();
            mesh.name = "PathGridMesh";

            meshBoxes.Clear();
            if (cells != null)
            {
                foreach (var cell in cells)
                {
                    foreach (var box in cell.Boxes)
                        meshBoxes.Add((GridBox)box);
                }
            }
            var vertices = new Vector3[meshBoxes.Count * 4];
            var triangles = new int[meshBoxes.Count * 6];
            for (int i = 0; i < meshBoxes.Count; i++)
            {
                GridBox box = meshBoxes[i];
                float x0 = box.X * Size, x1 = (box.X + 1) * Size;
                float z0 = box.Z * Size, z1 = (box.Z + 1) * Size;
                float y = box.Top * Size;
                vertices[i * 4] = new Vector3(x0, y, z0);
                vertices[i * 4 + 1] = new Vector3(x0, y, z1);
                vertices[i * 4 + 2] = new Vector3(x1, y, z1);
                vertices[i * 4 + 3] = new Vector3(x1, y, z0);
                triangles[i * 6] = i * 4;
                triangles[i * 6 + 1] = i * 4 + 1;
                triangles[i * 6 + 2] = i * 4 + 2;
                triangles[i * 6 + 3] = i * 4;
                triangles[i * 6 + 4] = i * 4 + 2;
                triangles[i * 6 + 5] = i * 4 + 3;
            }
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.colors = TopColors();
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            filter.sharedMesh = mesh;
            meshCollider.sharedMesh = null;
            meshCollider.sharedMesh = mesh;
            geometryChanged = false;
            colorsChanged = false;
        }

        /// <summary>
        /// Brings the mesh up to date: anew when boxes changed, else only the colours.
        /// </summary>
        public void RebuildMesh()
        {
            if (mesh == null || geometryChanged)
                RegenerateMesh();
            else
                mesh.colors = TopColors();
            colorsChanged = false;
        }

        // Changes made without a rebuild reach the mesh at the end of the frame.
        void LateUpdate()
        {
            if (mesh != null && (geometryChanged || colorsChanged))
                RebuildMesh();
        }

        Color[] TopColors()
        {
            var colors = new Color[meshBoxes.Count * 4];
            for (int i = 0; i < meshBoxes.Count; i++)
            {
                for (int k = 0; k < 4; k++)
                    colors[i * 4 + k] = meshBoxes[i].UpRect.Color;
            }
            return colors;
        }

        /// <summary>
        /// The box under the mouse: cell x/z of the point CurrentCamera's ray hits on the grid, y the
        /// base of the box whose top was hit. Default when nothing (or no fitting selection) is hit.
        /// </summary>
        public IntVector3 SelectedCoordinate
        {
            get
            {
                if (CurrentCamera == null || meshCollider == null)
                    return IntVector3.Default;
                Ray ray = CurrentCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (!Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask) || hit.collider != meshCollider)
                    return IntVector3.Default;
                Vector3 point = transform.InverseTransformPoint(hit.point);
                int x = (int)Math.Floor(point.x / Size);
                int z = (int)Math.Floor(point.z / Size);
                int top = (int)Math.Round(point.y / Size);
                GridCell cell = GetCell(x, z);
                if (cell == null || x + selectLength > Length || z + selectWidth > Width)
                    return IntVector3.Default;
                foreach (var box in cell.Boxes)
                {
                    if (box.Top == top)
                        return new IntVector3(x, box.Y, z);
                }
                return IntVector3.Default;
            }
        }

        /// <summary>
        /// Colours the tops of the boxes based at coordinate.y in length x width cells from coordinate.
        /// </summary>
        public void SetSelectColor(IntVector3 coordinate, int length, int width, Color c, bool rebuild = true)
        {
            for (int x = coordinate.x; x < coordinate.x + length; x++)
            {
                for (int z = coordinate.z; z < coordinate.z + width; z++)
                {
                    GridCell cell = GetCell(x, z);
                    var box = cell == null ? null : cell.GetBox(coordinate.y) as GridBox;
                    if (box != null)
                        box.UpRect.Color = c;
                }
            }
            if (rebuild)
                RebuildMesh();
            else
                colorsChanged = true;
        }

        /// <summary>
        /// Gives every box in length x width cells from coordinate its filled colour back.
        /// </summary>
        public void ResetColor(IntVector3 coordinate, int length, int width)
        {
            for (int x = coordinate.x; x < coordinate.x + length; x++)
            {
                for (int z = coordinate.z; z < coordinate.z + width; z++)
                {
                    GridCell cell = GetCell(x, z);
                    if (cell == null)
                        continue;
                    foreach (GridBox box in cell.Boxes)
                        box.UpRect.Color = box.OriginColor;
                }
            }
            RebuildMesh();
        }

        /// <summary>
        /// Shortest walkable path (A*) from the box at start to the box at end, both included; empty
        /// when either box is missing or can't be stood on, or no path joins them. A step goes to a
        /// neighbouring cell (diagonal too when allowDiagonal, without cutting corners) onto a box
        /// whose top is at most ClimbHeight above or below.
        /// </summary>
        public List<NodeBox> FindWay(IntVector3 start, IntVector3 end, bool allowDiagonal)
        {
            var way = new List<NodeBox>();
            NodeBox from = StandableBox(start);
            NodeBox to = StandableBox(end);
            if (from == null || to == null)
                return way;

            var cost = new Dictionary<NodeBox, int>();
            var previous = new Dictionary<NodeBox, NodeBox>();
            var closed = new HashSet<NodeBox>();
            var open = new PriorityQueue<NodeBox, int>();
            cost[from] = 0;
            open.Enqueue(from, Estimate(from, to, allowDiagonal));
            int directionCount = allowDiagonal ? 8 : 4;
            while (open.Count > 0)
            {
                NodeBox box = open.Dequeue();
                if (box == to)
                {
                    for (NodeBox node = to; node != null; previous.TryGetValue(node, out node))
                        way.Add(node);
                    way.Reverse();
                    return way;
                }
                if (!closed.Add(box))
                    continue;
                for (int d = 0; d < directionCount; d++)
                {
                    int dx = directions[d, 0], dz = directions[d, 1];
                    NodeBox next = Step(box, box.X + dx, box.Z + dz);
                    if (next == null || closed.Contains(next))
                        continue;
                    bool diagonal = dx != 0 && dz != 0;
                    if (diagonal && (Step(box, box.X + dx, box.Z) == null || Step(box, box.X, box.Z + dz) == null))
                        continue;
                    int nextCost = cost[box] + (diagonal ? 14 : 10);
                    int known;
                    if (cost.TryGetValue(next, out known) && known <= nextCost)
                        continue;
                    cost[next] = nextCost;
                    previous[next] = box;
                    open.Enqueue(next, nextCost + Estimate(next, to, allowDiagonal));
                }
            }
            return way;
        }

        NodeBox StandableBox(IntVector3 coordinate)
        {
            GridCell cell = GetCell(coordinate.x, coordinate.z);
            NodeBox box = cell == null ? null : cell.GetBox(coordinate.y);
            return box != null && Standable(cell, box) ? box : null;
        }

        bool Standable(GridCell cell, NodeBox box)
        {
            return box.Available && cell.SpaceAbove(box) >= selectHeight;
        }

        // The standable box in cell x/z reachable from box, the one nearest its top.
        NodeBox Step(NodeBox box, int x, int z)
        {
            GridCell cell = GetCell(x, z);
            if (cell == null)
                return null;
            NodeBox best = null;
            foreach (var other in cell.Boxes)
            {
                int climb = Math.Abs(other.Top - box.Top);
                if (climb <= ClimbHeight && Standable(cell, other) && (best == null || climb < Math.Abs(best.Top - box.Top)))
                    best = other;
            }
            return best;
        }

        static int Estimate(NodeBox a, NodeBox b, bool allowDiagonal)
        {
            int dx = Math.Abs(a.X - b.X), dz = Math.Abs(a.Z - b.Z);
            if (allowDiagonal)
                return 10 * (dx + dz) - 6 * Math.Min(dx, dz);
            return 10 * (dx + dz);
        }
    }
}
