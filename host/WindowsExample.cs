// The windows job: a room drawn by the room builder, windows put on two of its wall faces, and
// both walls resized through the floor editor, which passes each rebuilt face to
// SurfaceWindowsChanger. Prints every window's points before and after.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Garlarel;
using Garlarel.RoomBuilderModule;
using UnityEngine;

public static class WindowsExample
{
    public static List<(string name, AbstractWindow window)> Windows = new List<(string, AbstractWindow)>();

    public static Floor Build()
    {
        EditScene.Create();
        Windows.Clear();
        var floor = EditScene.DrawWalls(new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 0, 3), new Vector3(0, 0, 3));
        var editor = new FloorEditor(floor);
        Editor = editor;

        // South wall: one green window, which is refitted as a copy of the black outline.
        var south = EditScene.InnerFace(floor, floor.Walls[0]).Surface;
        var black = Put<BlackWindow>("south black", south, south.Mesh.transform, 0, 0, 3.8f, 2.7f);
        south.BlackWindow = black;
        var green = Put<GreenWindow>("south green", south, black.transform, 1, 0.8f, 3, 2.2f);
        black.AddGreenWindow(green);
        green.AddYellowWindow(Put<YellowWindow>("south yellow", south, green.transform, 1.1f, 0.9f, 2.9f, 1.3f));

        // East wall: two green windows, which shift with the black window's edges.
        var east = EditScene.InnerFace(floor, floor.Walls[1]).Surface;
        var eastBlack = Put<BlackWindow>("east black", east, east.Mesh.transform, 0, 0, 2.8f, 2.7f);
        east.BlackWindow = eastBlack;
        var left = Put<GreenWindow>("east green left", east, eastBlack.transform, 0, 1, 1, 2);
        var right = Put<GreenWindow>("east green right", east, eastBlack.transform, 1.8f, 1, 2.8f, 2);
        eastBlack.AddGreenWindow(left);
        eastBlack.AddGreenWindow(right);
        right.AddYellowWindow(Put<YellowWindow>("east yellow", east, right.transform, 1.9f, 1.1f, 2.7f, 1.5f));
        return floor;
    }

    public static FloorEditor Editor;

    private static T Put<T>(string name, Surface face, Transform parent, float x0, float y0, float x1, float y1) where T : AbstractWindow
    {
        var window = EditScene.Window<T>(face, parent, x0, y0, x1, y1);
        window.name = name;
        Windows.Add((name, window));
        return window;
    }

    public static void Print()
    {
        foreach (var (name, window) in Windows)
            Console.WriteLine($"  {name}: {EditScene.Points(window)}");
    }

    public static int Run(string[] args)
    {
        float eastSize = 3.5f, southSize = 5;
        var eastMethod = WallChangeMethod.ChangeLeft;
        if (args.Length > 0 && !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out eastSize))
            return Invalid("EAST_SIZE", args[0]);
        if (args.Length > 1 && !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out southSize))
            return Invalid("SOUTH_SIZE", args[1]);
        if (args.Length > 2 && !(Enum.TryParse(args[2], out eastMethod) && Enum.IsDefined(eastMethod)))
            return Invalid("EAST_METHOD", args[2]);

        var floor = Build();
        Console.WriteLine("Before:");
        Console.WriteLine(EditScene.Walls(floor));
        Print();

        // The east wall is resized from 3 by its method (by default to 3.5 at its far end), then
        // the south wall from 4 keeping its middle (by default to 5).
        WallMethodDictionary.Methods[floor.Walls[1]] = eastMethod;
        Editor.CanvasSizesManager.ChangeSize(floor.Walls[1], eastSize);
        Editor.CanvasSizesManager.ChangeSize(floor.Walls[0], southSize);
        Console.WriteLine("After:");
        Console.WriteLine(EditScene.Walls(floor));
        Print();
        return 0;
    }

    private static int Invalid(string name, string value)
    {
        Console.WriteLine($"{name}: \"{value}\" is not valid");
        return 2;
    }
}
