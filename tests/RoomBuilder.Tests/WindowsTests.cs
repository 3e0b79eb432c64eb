using System.Collections.Generic;
using System.Linq;
using Garlarel;
using Garlarel.Core;
using UnityEngine;
using WindowsChanging;
using Xunit;

public class WindowsTests
{
    private static AbstractWindow Named(string name) => WindowsExample.Windows.Single(w => w.name == name).window;
    private static float[] Xs(AbstractWindow w) => w.GetContours()[0].Vertices.Select(p => (float)System.Math.Round(p.Position.x, 2)).Distinct().OrderBy(x => x).ToArray();
    private static float[] Ys(AbstractWindow w) => w.GetContours()[0].Vertices.Select(p => (float)System.Math.Round(p.Position.y, 2)).Distinct().OrderBy(y => y).ToArray();

    [Fact]
    public void WindowsFollowAWallResizedInTheFloorEditor()
    {
        var floor = WindowsExample.Build();
        WindowsExample.Editor.CanvasSizesManager.ChangeSize(floor.Walls[1], 3.5f);

        // The east face grew from 2.8 to 3.3: the black window follows it, the right green window's
        // right edge moves with the black's, and the left one stays.
        Assert.Equal(new[] { 0f, 3.3f }, Xs(Named("east black")));
        Assert.Equal(new[] { 1.8f, 3.3f }, Xs(Named("east green right")));
        Assert.Equal(new[] { 0f, 1f }, Xs(Named("east green left")));
        // The yellow window takes the green width, its bottom snaps to the green bottom and it
        // grows up to the green top.
        Assert.Equal(new[] { 1.8f, 3.3f }, Xs(Named("east yellow")));
        Assert.Equal(new[] { 1f, 2f }, Ys(Named("east yellow")));
        // The face was rebuilt with the corner it shares with the south wall, so the south black
        // window and its single green copy keep the south outline.
        Assert.Equal(new[] { 0f, 3.8f }, Xs(Named("south black")));
        Assert.Equal(Xs(Named("south black")), Xs(Named("south green")));
    }

    [Fact]
    public void AFaceWithoutMeshOrBlackWindowIsLeftAlone()
    {
        var floor = WindowsExample.Build();
        var west = EditScene.InnerFace(floor, floor.Walls[3]).Surface;
        var window = EditScene.Window<BlackWindow>(west, west.Mesh.transform, 0, 0, 1, 1);
        SurfaceWindowsChanger.Change(west);
        Assert.Equal(new[] { 0f, 1f }, Xs(window));
        west.BlackWindow = window;
        west.Mesh = null;
        SurfaceWindowsChanger.Change(west);
        Assert.Equal(new[] { 0f, 1f }, Xs(window));
    }

    [Fact]
    public void EquidistantContoursMoveInwardForAClockwiseOutline()
    {
        var square = ContourUtils.CreateRectangle(Vector2.one, Vector2.zero, ContourType.Lines, UVType.Tile, false);
        var inner = EquidistantBuilder.BuildInnerContour(square, 0.1f);
        Assert.Equal(4, inner.Vertices.Count);
        foreach (var p in inner.Vertices)
        {
            Assert.Equal(0.5f, System.Math.Abs(p.Position.x - 0.5f) + 0.1f, 3);
            Assert.Equal(0.5f, System.Math.Abs(p.Position.y - 0.5f) + 0.1f, 3);
        }
        Assert.Equal(square.Vertices.Select(p => p.Position), EquidistantBuilder.BuildInnerContour(square, 0).Vertices.Select(p => p.Position));
    }

    [Fact]
    public void YellowWindowsRegrowOnChangeOnlyWhenTheModeSaysSo()
    {
        foreach (var mode in new[] { YellowWindowUpdateMode.OnLoad, YellowWindowUpdateMode.OnChange })
        {
            var floor = WindowsExample.Build();
            SettingsProvider.Settings = new Settings { YellowWindowUpdateMode = mode };
            WindowsExample.Editor.CanvasSizesManager.ChangeSize(floor.Walls[1], 3.5f);
            var top = Ys(Named("east yellow")).Max();
            Assert.Equal(mode == YellowWindowUpdateMode.OnChange ? 2f : 1.5f, top);
        }
        SettingsProvider.Settings = null;
    }
}
