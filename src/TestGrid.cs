/*
 * Builds a test PathGridMesh on this object, fills it with fixed and random raised rectangles, and
 * lets the user pick two cells by mouse to run path finding between them. Start sizes the grid and
 * calls InitializeCells before the data is filled and the mesh is built. Update tracks a click
 * cycle through startCoordinate, endCoordinate and reseted. The second click calls TestFindWay,
 * which times the search and paints the path, and the next click restores the marked ends before
 * starting over.
 */
using UnityEngine;
using GridMap;
using System;
using System.Collections.Generic;

public class TestGrid : MonoBehaviour
{
    public byte length = 100;
    public byte width = 100;
    public byte highland = 10;
    public float size = 0.25f;
    PathGridMesh grid;
    bool reseted = true;

    /// <summary>
    /// IntVector3.Default means not yet chosen; Update compares against it to decide which end a
    /// click sets.
    /// </summary>
    private IntVector3 startCoordinate = IntVector3.Default;
    private IntVector3 endCoordinate = IntVector3.Default;
    private Color oldStartColor;
    private Color oldEndColor;

    private string InfoString = string.Empty;

    GameObject targetObject;

    void Start()
    {
        grid = gameObject.AddComponent<PathGridMesh>();
        grid.Length = length;
        grid.Width = width;
        grid.Size = size;
        grid.SetSelectSize(1, 1, 1);
        grid.BlockSizeSqrt = 10;
        // Gives the number of blocks per side: 100 cells with BlockSizeSqrt 10 gives 10 blocks.
        // The byte cast truncates, so 105 would also give 10.
        grid.BlockLengthSize = (byte)(length / grid.BlockSizeSqrt);
        grid.BlockWidthSize = (byte)(width / grid.BlockSizeSqrt);
        grid.InitializeCells();
        TestInitializeData();
        grid.RebuildMesh();

        grid.CurrentCamera = Camera.main;
        // The mask holds only this object's layer: layer 8 gives 256.
        grid.layerMask = 1 << (gameObject.layer);

        targetObject = new GameObject();
    }

    void TestInitializeData()
    {
        List<GridData> sets = new List<GridData>();
        Color floor = new Color32(64, 64, 64, 255);

        // Arguments are length, width, x, y, z and height. This call adds a 1 by 7 strip at x 7
        // and z 0 to 6, with height 2.
        AddCellSets(sets, 1, 7, 7, 0, 0, 2, floor);
        AddCellSets(sets, 7, 1, 0, 0, 7, 2, floor);
        AddCellSets(sets, 1, 1, 6, 0, 6, 1, floor);

        AddCellSets(sets, 10, 10, (byte)(length - 10), 0, 0, 1, floor, false);
        AddCellSets(sets, 10, 7, 0, 0, (byte)(width - 7), 1, floor, false);

        AddCellSets(sets, 2, 15, 7, 3, 8, 1, floor);
        AddCellSets(sets, 15, 2, 7, 2, 8, 1, floor);

        AddCellSets(sets, 4, 4, 7, 0, 22, 1, floor);

        // Integer Random.Range excludes its upper bound. Each block is therefore 2 to 5 cells per
        // side, starts at x up to Length - 6, sits at y 0 to 7, and gets a height from 0 to 9 - y.
        for (int i = 0; i < highland; i++)
        {
            byte l = (byte)UnityEngine.Random.Range(2, 6);
            byte w = (byte)UnityEngine.Random.Range(2, 6);
            byte x = (byte)UnityEngine.Random.Range(0, grid.Length - 5);
            byte z = (byte)UnityEngine.Random.Range(0, grid.Width - 5);
            sbyte y = (sbyte)UnityEngine.Random.Range(0, 8);
            byte h = (byte)UnityEngine.Random.Range(0, 10 - y);
            AddCellSets(sets, l, w, x, y, z, h, floor, false);
        }

        foreach (var item in sets)
        {
            // Cells outside length by width are dropped rather than passed to Fill.
            if (item.X < length && item.Z < width)
                grid.Fill(item);
        }
        grid.RegenerateMesh();
    }

    private void AddCellSets(List<GridData> sets, byte l, byte w, byte x, sbyte y, byte z, byte h, Color c,bool available = true)
    {
        for (int i = 0; i < l; i++)
        {
            for (int k = 0; k < w; k++)
            {
                sets.Add(NewCellSet((byte)(x + i), y, (byte)(z + k), h, c,available));
            }
        }
    }

    GridData NewCellSet(byte x, sbyte y, byte z, byte h, Color c, bool available)
    {
        return new GridData() { X = x, Y = y, Z = z, Height = h, Color = c, Available = available, MoveType = MoveType.Walk };
    }

    void OnGUI()
    {
        GUI.color = Color.red;
        GUI.Label(new Rect(Screen.width / 2 - 250, 30, 500, 20), InfoString);
        if (GUI.Button(new Rect(Screen.width / 2 - 30, Screen.height - 30, 60, 30), "寻路"))
        {

        }
    }

    void TestFindWay()
    {
        DateTime start = DateTime.Now;
        List<NodeBox> ways = grid.FindWay(startCoordinate, endCoordinate, true);
        // The elapsed time covers only FindWay, not the painting that follows.
        InfoString = "耗时 " + (DateTime.Now - start).TotalMilliseconds + " 毫秒 路径点:" + ways.Count;
        foreach (var item in ways)
        {
            grid.SetSelectColor(new IntVector3(item.X, item.Y, item.Z), 1, 1, Color.magenta, false);
        }
        // Marks the path as drawn, so the next click restores the grid first.
        reseted = false;
    }

    void ResetStartEnd()
    {
        // Puts back the up-face colors saved when each end was picked.
        grid.SetSelectColor(startCoordinate, 1, 1, oldStartColor);
        grid.SetSelectColor(endCoordinate, 1, 1, oldEndColor);
        grid.RebuildMesh();
        startCoordinate = IntVector3.Default;
        endCoordinate = IntVector3.Default;
        reseted = true;
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            var select = grid.SelectedCoordinate;
            GridCell cell = grid.GetCell(select.x, select.z);
            if (null == cell)
                return;
            NodeBox box = cell.GetBox(select.y);
            if (box == null)
                return;

            // After a finished search, a third click first clears both ends, then falls through to
            // set a new start in the same click.
            if (!reseted)
                ResetStartEnd();
            if (startCoordinate == IntVector3.Default)
            {
                grid.ResetColor(IntVector3.Zero, grid.Length, grid.Width);
                startCoordinate = grid.SelectedCoordinate;
                var nb = grid.GetCell(startCoordinate.x, startCoordinate.z).GetBox(startCoordinate.y);
                // Saves the top face color before painting it blue, so ResetStartEnd can restore
                // it.
                oldStartColor = (nb as GridBox).UpRect.Color;
                grid.SetSelectColor(startCoordinate, 1, 1, Color.blue);
                grid.RebuildMesh();
            }
            else if (endCoordinate == IntVector3.Default)
            {
                endCoordinate = grid.SelectedCoordinate;
                var nb2 = grid.GetCell(endCoordinate.x, endCoordinate.z).GetBox(endCoordinate.y);
                oldEndColor = (nb2 as GridBox).UpRect.Color;
                grid.SetSelectColor(endCoordinate, 1, 1, Color.red);
                grid.RebuildMesh();

                // Moves the marker object to the end cell's position before the search runs.
                targetObject.transform.position = grid.GetCell(endCoordinate.x, endCoordinate.z).Position;

                TestFindWay();
            }


        }
    }
}
