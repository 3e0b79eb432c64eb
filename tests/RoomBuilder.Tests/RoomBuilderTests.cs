/*
 * Drives the room builder with scripted input steps and checks the floors, walls, rooms, camera
 * and panels that result. Run feeds one batch of steps to the test's BuilderExample and returns
 * only the text that batch wrote, so a test can call it several times and read each batch's print
 * output on its own. Steps such as "button", "mouse", "press", "type" and "toggle" act on the
 * builder, and "print" steps write the state that the string assertions read. Floor reads the
 * current floor through static SceneLoader state, not through the builder. The last test skips the
 * builder and calls InputHandler directly with Counting commands.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garlarel;
using UnityEngine;
using Xunit;

public class RoomBuilderTests
{
    /// <summary>
    /// Made on the first Run call and then kept, so later Run calls in the same test carry on the
    /// same drawing session.
    /// </summary>
    private BuilderExample _builder;
    /// <summary>
    /// Never cleared; Run uses its current length to cut out each batch's new text.
    /// </summary>
    private StringWriter _output;

    private string Run(params string[] steps)
    {
        // _output is assigned inside the constructor call, so the writer and the builder come into
        // being together before the first step runs.
        if (_builder == null)
            _builder = new BuilderExample(_output = new StringWriter());
        // Records how much text earlier batches wrote. If 40 characters are already there, the
        // substring taken below starts at index 40 and holds only this batch's lines.
        var start = _output.ToString().Length;
        _builder.Run(steps);
        return _output.ToString().Substring(start);
    }

    /// <summary>
    /// Positions come from float arithmetic, so they are compared by distance within 1E-4, and the
    /// failure message shows both vectors.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1E-4f, $"{expected} != {actual}");

    private static Floor Floor => SceneLoader.LoadedBuilding.FloorsBuilder.CurrentFloor;

    /// <summary>
    /// Clicks at (0,0), (4,0) and (4,3), then again at (0,0) to close three walls, and Return ends
    /// the line tool. Mouse x and y become world x and z: "mouse 4 3" yields the corner (4,0,3).
    /// </summary>
    private static readonly string[] Triangle =
    {
        "button Line", "mouse 0 0", "press Mouse0", "mouse 4 0", "press Mouse0", "mouse 4 3", "press Mouse0", "mouse 0 0", "press Mouse0", "press Return"
    };

    [Fact]
    public void DrawsWallsWithTheMouse()
    {
        // Take(6) runs through the move to (4,3) and stops before the third click. The move to
        // (4,2) plus the print then show a preview from the last corner (4,0) to the cursor.
        // Skip(5) repeats the move to (4,3), so the click lands where Triangle expects.
        var output = Run(Triangle.Take(6).Concat(new[] { "mouse 4 2", "print walls" }).Concat(Triangle.Skip(5)).ToArray());
        Assert.Contains("Preview (4.00, 0.00, 0.00) -> (4.00, 0.00, 2.00)", output);
        Assert.Equal(3, Floor.Walls.Count);
        Near(new Vector3(4, 0, 3), Floor.Walls[1].EndCorner.Position);
        // Exactly one room has a counterclockwise ground, and that is the triangle's interior.
        Assert.Single(Floor.Rooms, r => !r.Ground.Clockwise);
        Assert.Null(SceneLoader.LoadedBuilding.FloorsBuilder.PreviewWall);
    }

    [Fact]
    public void DrawsWallsFromTypedCoordinates()
    {
        Run("button Line",
            "select X", "type X 1", "type Y 1", "press Return",
            "select X", "type X 4", "type Y 1", "press Return",
            "select Distance", "type Distance 2,5", "type Angle 90", "press Return",
            "select Distance", "type Distance x1", "press Return", "press Escape");
        var walls = Floor.Walls.Select(w => (w.StartCorner.Position, w.EndCorner.Position)).ToList();
        Near(new Vector3(1, 0, 1), walls[0].Item1);
        Near(new Vector3(4, 0, 1), walls[0].Item2);
        Near(new Vector3(4, 0, 3.5f), walls[1].Item2);
        // The letter is dropped and the empty angle counts as 0.
        Near(new Vector3(5, 0, 3.5f), walls[2].Item2);
    }

    [Fact]
    public void WallSizesFollowTheirChangeMethodAndLock()
    {
        // Take(7) places (0,0), (4,0) and (4,3). The added clicks at (0,3) and (0,0) close a
        // rectangle whose walls are 0 south, 1 east, 2 north and 3 west. The first size step then
        // stretches wall 0 from 4 to 5.
        Run(Triangle.Take(7).Concat(new[] { "mouse 0 3", "press Mouse0", "mouse 0 0", "press Mouse0", "press Return", "editor", "size 0 5" }).ToArray());
        // The extra 1 is split 0.5 per end, so the south start moves to x -0.5 and the east wall
        // moves out to x 4.5.
        Near(new Vector3(-0.5f, 0, 0), Floor.Walls[0].StartCorner.Position);
        Near(new Vector3(4.5f, 0, 3), Floor.Walls[1].EndCorner.Position);
        // Each toggle takes a wall index, a side name or Lock, and on or off. The locked east wall
        // keeps its length of 3 despite "size 1 2", which the check below confirms.
        Run("toggle 2 Right off", "size 2 4", "toggle 1 Lock on", "size 1 2", "toggle 0 Left off", "size 0 3");
        // The north wall went from 5 to 4 with its Right end off, so its end corner took the whole
        // change and moved from x -0.5 to 0.5.
        Near(new Vector3(0.5f, 0, 3), Floor.Walls[2].EndCorner.Position);
        Assert.Equal(3, Vector3.Distance(Floor.Walls[1].StartCorner.Position, Floor.Walls[1].EndCorner.Position), 3);
        // The side walls kept their angles, so the south wall now starts at 0.5; only its right end moves.
        Near(new Vector3(0.5f, 0, 0), Floor.Walls[0].StartCorner.Position);
        Near(new Vector3(3.5f, 0, 0), Floor.Walls[0].EndCorner.Position);
        // Neither end ticked: the wall keeps its size.
        Run("toggle 0 Right off", "size 0 1");
        Near(new Vector3(3.5f, 0, 0), Floor.Walls[0].EndCorner.Position);
    }

    [Fact]
    public void RoomsNestAndReopenWhenACornerIsRemoved()
    {
        // A 6 by 4 square, then a triangle inside it, drawn as two separate line sessions.
        var square = new[] { "button Line", "mouse 0 0", "press Mouse0", "mouse 6 0", "press Mouse0", "mouse 6 4", "press Mouse0", "mouse 0 4", "press Mouse0", "mouse 0 0", "press Mouse0", "press Return" };
        var inner = new[] { "button Line", "mouse 2 1", "press Mouse0", "mouse 4 1", "press Mouse0", "mouse 3 3", "press Mouse0", "mouse 2 1", "press Mouse0", "press Return" };
        Run(square.Concat(inner).ToArray());
        // Sorting by wall count puts the four-walled square room before the triangle room.
        var rooms = Floor.Rooms.Where(r => !r.Ground.Clockwise).OrderByDescending(r => r.Ground.Walls.Count).ToList();
        Assert.Equal(2, rooms.Count);
        // The inner triangle also gives a clockwise outline, which becomes the square's child
        // contour, a hole in its ground.
        var innerOutline = Floor.Rooms.Single(r => r.Ground.Clockwise && r.Ground.Walls.Count == 3).Ground;
        Assert.Same(rooms[0].Ground, innerOutline.Parent);
        Assert.Equal(new[] { innerOutline }, rooms[0].Ground.ChildContours);
        Assert.NotEqual(RoomHashGenerator.CalculateHash(rooms[0].Ground), RoomHashGenerator.CalculateHash(rooms[1].Ground));

        // Taking away the apex at (3,3) removes the triangle's two walls that meet there: 4 square
        // walls plus 1 left over makes 5, and no inner room remains.
        Run("remove 3 3");
        Assert.Single(Floor.Rooms, r => !r.Ground.Clockwise);
        Assert.Equal(5, Floor.Walls.Count);
    }

    [Fact]
    public void ARoomDrawnAfterTheFloorEditorGetsItsFloorOnTheGround()
    {
        // The second copy of the triangle puts "1" in front of every mouse x, so "mouse 0 0"
        // becomes "mouse 10 0" and x 4 becomes 14. That is why the room is later picked by x > 5.
        Run(Triangle.Concat(new[] { "editor" }).Concat(Triangle.Select(s => s.StartsWith("mouse ") ? "mouse 1" + s.Substring(6) : s)).ToArray());
        var floor = Floor.Rooms.Single(r => !r.Ground.Clockwise && r.Ground.Walls[0].StartPoint.x > 5).Ground.Surface.Mesh;
        Assert.Equal("Floor", floor.name);
        Assert.All(floor.sharedMesh.vertices, v => Assert.Equal(0, v.y));
    }

    [Fact]
    public void ALeftPanelIsMadeOnceAndShownAgainWhenPicked()
    {
        // Host object that the panel instances are parented under; the Find below looks it up by
        // this name.
        new GameObject("Left Panel", typeof(RectTransform)).AddComponent<LeftPanelHandler>();
        var first = new GameObject("First", typeof(RectTransform)).AsPrefab();
        var second = new GameObject("Second", typeof(RectTransform)).AsPrefab();
        // The sequence first, second, first must reuse the first instance: two children in total,
        // with only the first one active.
        LeftPanelHandler.SetLeftPanel(first);
        LeftPanelHandler.SetLeftPanel(second);
        LeftPanelHandler.SetLeftPanel(first);
        var panels = GameObject.Find("Left Panel").transform.Cast<Transform>().Select(t => t.gameObject).ToList();
        Assert.Equal(2, panels.Count);
        Assert.Equal(new[] { true, false }, panels.Select(p => p.activeSelf));
    }

    [Fact]
    public void CameraPansZoomsTurnsAndSwitchesMode()
    {
        // Pans by dragging the middle button 108 pixels right of screen centre, zooms with three
        // scrolls, and holds E for 89 frames. It then switches to Observer and back. Each print
        // adds one line, read below by index.
        var output = Run(Triangle.Concat(new[]
        {
            "editor", "screen 960 540", "hold Mouse2", "screen 1068 540", "release Mouse2", "print camera",
            "scroll 2", "scroll 2", "scroll 0", "print camera",
            "hold E", "frames 89", "release E",
            "button Observer", "print camera", "button Edit", "print camera", "print history"
        }).ToArray()).Split('\n');
        // The pan moved the camera to x -1, at height 10, with size 5.
        Assert.StartsWith("Camera at (-1.00, 10.00, 0.00), size 5.00", output[0]);
        // 5 - 2 - 2 is clamped at 2.
        Assert.Contains("size 2.00", output[1]);
        Assert.EndsWith("mode Observer", output[2].Trim());
        Assert.EndsWith("mode Edit", output[3].Trim());
        Assert.Contains("SetPointCommand x4, ZoomCommand x1, RotateAroundCommand x90", output[4]);
        // A quarter turn about the triangle's centre.
        var camera = Camera.main.transform;
        Near(new Vector3(1, 0, 0), camera.up);
    }

    /// <summary>
    /// Counts its runs, so the test can see how often InputHandler executed each command type.
    /// </summary>
    private class Counting : AbstractCommand
    {
        public int Runs;
        public override void Execute() => Runs++;
    }

    [Fact]
    public void ClickCommandsRunOnceAndContinuousOnesEveryHeldFrame()
    {
        var click = new Counting { KeyCode = KeyCode.Q, CommandType = CommandType.Click };
        var held = new Counting { KeyCode = KeyCode.Q, CommandType = CommandType.Continuous };
        var single = new Counting { KeyCode = KeyCode.Q, CommandType = CommandType.Single };
        var commands = new List<AbstractCommand> { click, held, single };
        // Q stays held over three handled frames, then is released for one more frame.
        Input.SetKey(KeyCode.Q, true);
        for (int i = 0; i < 3; i++)
        {
            InputHandler.HandleInput(commands);
            PlayerLoop.Step();
        }
        Input.SetKey(KeyCode.Q, false);
        PlayerLoop.Step();
        InputHandler.HandleInput(commands);
        // The click command ran once for the whole hold, the continuous one once per held frame
        // (3), and the single one never in this sequence.
        Assert.Equal((1, 3, 0), (click.Runs, held.Runs, single.Runs));
    }
}
