/*
 * Clicks are simulated by moving a top-down camera over a world point and pressing the mouse at
 * the screen centre, so each ray lands on that point. Three clicks drive TestGrid, which then
 * holds a path and its colouring. The private InfoString is read by reflection, and FindWay is
 * also called directly for the length of a path along one axis and for two targets that must give
 * no path.
 */
using System.Reflection;
using GridMap;
using UnityEngine;
using Xunit;

// Job 17: TestGrid driven by mouse clicks through a camera looking down on the grid.
public class GridTests : EngineTest
{
    [Fact]
    public void TwoClicksFindAndColourTheShortestPath()
    {
        var view = new GameObject("camera").AddComponent<Camera>();
        // A 90° turn about X points the camera straight down, so the centre ray from a camera
        // above a target hits that target.
        view.transform.rotation = Quaternion.Euler(90, 0, 0);
        var host = new GameObject("grid");
        // The object is inactive while TestGrid is added, so highland is set before the component
        // starts up on activation.
        host.SetActive(false);
        var test = host.AddComponent<TestGrid>();
        test.highland = 0;
        host.SetActive(true);
        EngineLoop.RunFrames(1);
        // PathGridMesh is fetched only after a frame has run with the grid active.
        var grid = host.GetComponent<PathGridMesh>();

        Click(view, new Vector3(-5, 0, -5));
        Click(view, grid.GetCell(7, 0).Position);
        Click(view, grid.GetCell(0, 7).Position);

        var info = (string)typeof(TestGrid).GetField("InfoString", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(test);
        // Seven steps in X and seven in Z from cell (7,0) to (0,7) give 14 moves, so 15 cells when
        // both ends count.
        Assert.EndsWith("路径点:15", info);
        Assert.Equal(Color.magenta, ((GridBox)grid.GetCell(6, 6).GetBox(0)).UpRect.Color);
        Assert.Equal(Color.magenta, grid.GetComponent<MeshFilter>().sharedMesh.colors[0]);
        // Six steps along Z give 7 cells, which again counts both the start and the end.
        Assert.Equal(7, grid.FindWay(new IntVector3(7, 0, 0), new IntVector3(7, 0, 6), false).Count);
        Assert.Empty(grid.FindWay(new IntVector3(7, 0, 0), new IntVector3(95, 0, 5), true));
        Assert.Empty(grid.FindWay(new IntVector3(7, 0, 0), new IntVector3(50, 0, 50), true));
    }

    /// <summary>
    /// Presses and releases on separate frames, so input handlers see a press frame and then a
    /// release frame.
    /// </summary>
    static void Click(Camera view, Vector3 target)
    {
        // Ten units above the target, so the centre ray hits it.
        view.transform.position = target + new Vector3(0, 10, 0);
        var centre = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Input.SetMouse(centre, true);
        EngineLoop.RunFrames(1);
        Input.SetMouse(centre, false);
        EngineLoop.RunFrames(1);
    }
}
