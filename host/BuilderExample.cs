// The room builder jobs: builds the edit scene's UI (drawing button with its coordinate fields,
// tool buttons, camera mode buttons) with the project's components, then plays a file of input
// steps frame by frame through the stand-in Input and UI and prints what it is asked to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Garlarel;
using Garlarel.RoomBuilderModule;
using Garlarel.RoomBuilderModule.Buttons;
using Garlarel.RoomBuilderModule.WallModifiers;
using SizeDrawing;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuilderExample
{
    /// <summary>
    /// The scene made by EditScene.Create; its camera is the one ScreenOf projects through and the
    /// one the "print camera" step reports.
    /// </summary>
    private readonly EditScene _scene;
    /// <summary>
    /// Maps step names such as "Line", "Select", "Observer", "Edit" and "Turn" to their objects, so
    /// a "button" step with an unknown name throws KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<string, GameObject> _buttons = new Dictionary<string, GameObject>();
    /// <summary>
    /// Holds the coordinate fields under "X", "Y", "Distance" and "Angle", the names the "select"
    /// and "type" steps use.
    /// </summary>
    private readonly Dictionary<string, CoordinateField> _fields = new Dictionary<string, CoordinateField>();
    private readonly TextWriter _out;
    /// <summary>
    /// Stays null until an "editor" step runs, so a "size" or "toggle" step before that throws
    /// NullReferenceException.
    /// </summary>
    private FloorEditor _editor;

    public BuilderExample(TextWriter output)
    {
        _out = output;
        // The history is cleared first, so "print history" counts only the commands issued during
        // this run.
        CommandsPool.CommandsHistory.Clear();
        _scene = EditScene.Create();
        _scene.Camera.gameObject.AddComponent<InputHandler>();
        new GameObject("Floor number").AddComponent<FloorDisplayer>();

        var line = Button<LineButton>("Line");
        // The X and Y fields go into one private group and the Distance and Angle fields into the
        // other, set by reflection as the inspector would set them.
        MainScene.Inspect(line, "_xyFields", new XYFields { X = Field("X", CoordinateFieldType.X), Y = Field("Y", CoordinateFieldType.Y) });
        MainScene.Inspect(line, "_daFields", new DAFields { Distance = Field("Distance", CoordinateFieldType.Distance), Angle = Field("Angle", CoordinateFieldType.Angle) });
        CoordinateField.StartField = _fields["X"].Field;
        Button<UiButton>("Select");
        // These two objects get no Button component, so the "button" step reaches them with a
        // pointer-down event instead of onClick.
        _buttons["Observer"] = new GameObject("Observer button", typeof(ToObserverButton));
        _buttons["Edit"] = new GameObject("Edit button", typeof(BackToEditModeButton));
        var turn = new GameObject("Turn button");
        var handler = turn.AddComponent<AbstractButtonHandler>();
        // An existing RotateAroundCamera on the camera is reused; only when there is none is one
        // added.
        handler.AbstractCommand = new Garlarel.CameraScripts.RotateAroundCommand(_scene.Camera.GetComponent<Garlarel.CameraScripts.RotateAroundCamera>() ?? _scene.Camera.gameObject.AddComponent<Garlarel.CameraScripts.RotateAroundCamera>(), 90, KeyCode.None);
        // Turn does have a Button, so a "button Turn" step invokes onClick, which calls the
        // handler's OnClick.
        turn.AddComponent<Button>().onClick.AddListener(handler.OnClick);
        _buttons["Turn"] = turn;
        // One frame runs here so the new components finish their first-frame setup before any step
        // is played.
        PlayerLoop.Step();
    }

    /// <summary>
    /// Every button gets a Text child and fixed colours, and "print buttons" reports a button as
    /// selected only when its Image colour equals the red SelectedColor set here.
    /// </summary>
    private T Button<T>(string name) where T : UiButton
    {
        var go = new GameObject(name);
        new GameObject("Label").AddComponent<Text>().transform.SetParent(go.transform, false);
        var button = go.AddComponent<T>();
        button.NormalColor = Color.white;
        button.SelectedColor = Color.red;
        _buttons[name] = go;
        return button;
    }

    /// <summary>
    /// The CoordinateField and its InputField sit on the same object, and the InputField is
    /// returned so it can be slotted into the line button's field groups.
    /// </summary>
    private InputField Field(string name, CoordinateFieldType type)
    {
        var go = new GameObject(name + " field");
        var field = go.AddComponent<CoordinateField>();
        field.Type = type;
        field.Field = go.AddComponent<InputField>();
        _fields[name] = field;
        return field.Field;
    }

    /// <summary>The screen point the top-down orthographic camera shows the ground point at.</summary>
    private Vector3 ScreenOf(float x, float z)
    {
        // The ground offset from the camera is projected onto the camera's right and up axes, and
        // orthographicSize world units map to half the screen height. With the camera at (0,10,0)
        // looking down, size 5 and an 800x600 screen, the point (1,2) gives 400 + 1/5*300 = 460
        // and 300 + 2/5*300 = 420.
        var cam = _scene.Camera;
        var d = new Vector3(x, 0, z) - cam.transform.position;
        var half = cam.pixelHeight / 2f;
        return new Vector3(cam.pixelWidth / 2f + Vector3.Dot(d, cam.transform.right) / cam.orthographicSize * half,
            half + Vector3.Dot(d, cam.transform.up) / cam.orthographicSize * half, 0);
    }

    /// <summary>
    /// Invariant culture makes "1.5" parse the same under any locale; text that is not a number
    /// throws FormatException.
    /// </summary>
    private static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    /// <summary>
    /// Parsing ignores case, so "space" and "Space" name the same key; an unknown name throws
    /// ArgumentException.
    /// </summary>
    private static KeyCode Key(string s) => (KeyCode)Enum.Parse(typeof(KeyCode), s, true);
    /// <summary>
    /// Read afresh on each use, so it follows whatever floor the builder currently has.
    /// </summary>
    private Floor Floor => SceneLoader.LoadedBuilding.FloorsBuilder.CurrentFloor;
    /// <summary>
    /// The index picks a wall from the current floor's Walls list and looks up its label in the
    /// editor; an index out of range throws.
    /// </summary>
    private CanvasWall Label(string index) => _editor.CanvasSizesManager.WallLabels[Floor.Walls[int.Parse(index)]];

    public void Run(IEnumerable<string> lines)
    {
        foreach (var raw in lines)
        {
            var line = raw.Trim();
            // Blank lines and lines starting with "#" are skipped.
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            // Empty entries are dropped, so repeated spaces never shift the arguments; a[0] names
            // the step.
            var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (a[0])
            {
                case "frames": PlayerLoop.Run(int.Parse(a[1])); break;
                // "mouse" takes ground x and z and converts them through ScreenOf, while "screen"
                // takes pixel coordinates as they are.
                case "mouse": Input.mousePosition = ScreenOf(F(a[1]), F(a[2])); PlayerLoop.Step(); break;
                case "screen": Input.mousePosition = new Vector3(F(a[1]), F(a[2]), 0); PlayerLoop.Step(); break;
                // The key is down for one frame and up for the next, so the press and the release
                // fall on separate frames.
                case "press":
                    Input.SetKey(Key(a[1]), true);
                    PlayerLoop.Step();
                    Input.SetKey(Key(a[1]), false);
                    PlayerLoop.Step();
                    break;
                // "hold" and "release" split a press, so a key can stay down across other steps
                // such as mouse moves.
                case "hold": Input.SetKey(Key(a[1]), true); PlayerLoop.Step(); break;
                case "release": Input.SetKey(Key(a[1]), false); PlayerLoop.Step(); break;
                case "scroll": Input.mouseScrollDelta = new Vector2(0, F(a[1])); PlayerLoop.Step(); break;
                case "button":
                    if (_buttons[a[1]].TryGetComponent<Button>(out var b)) b.onClick.Invoke();
                    else ExecuteEvents.PointerDown(_buttons[a[1]]);
                    PlayerLoop.Step();
                    break;
                case "select": _fields[a[1]].Select(); PlayerLoop.Step(); break;
                // The words after the field name are joined with single spaces, so the text may
                // hold spaces, but a run of spaces becomes one.
                case "type": _fields[a[1]].Field.Type(string.Join(" ", a.Skip(2))); PlayerLoop.Step(); break;
                // Must run before any "size" or "toggle" step.
                case "editor": _editor = new FloorEditor(Floor); PlayerLoop.Step(); break;
                case "size":
                    var field = Label(a[1]).AIFH.Field;
                    // The text is emptied first, so what is typed is the whole new value;
                    // deactivating then ends the edit as leaving the field would.
                    field.text = "";
                    field.Type(a[2]);
                    field.DeactivateInputField();
                    PlayerLoop.Step();
                    break;
                case "toggle":
                    // The child is found by the path in a[2]; only the exact word "on" turns it
                    // on, any other word turns it off, and no frame is run.
                    Label(a[1]).Rect.Find(a[2]).GetComponent<Toggle>().isOn = a[3] == "on";
                    break;
                case "remove":
                    var point = new Vector3(F(a[1]), 0, F(a[2]));
                    // Corners are ordered by distance from the given ground point and the nearest
                    // is removed; a floor with no corners makes First throw
                    // InvalidOperationException.
                    SceneLoader.LoadedBuilding.FloorsBuilder.RemoveCorner(Floor.CornerCollection.WallCorners.OrderBy(c => Vector3.Distance(c.Position, point)).First());
                    PlayerLoop.Step();
                    break;
                // Only the displayed floor number changes, and no frame is run.
                case "floor": FloorDisplayer.Instance.UpdateText(int.Parse(a[1])); break;
                case "print": Print(a[1]); break;
                // An unknown step throws and stops the run at that line.
                default: throw new ArgumentException($"Unknown step: {line}");
            }
        }
    }

    private void Print(string what)
    {
        switch (what)
        {
            case "walls":
                _out.WriteLine(EditScene.Walls(Floor));
                // A preview wall exists only while a wall is being drawn, so it is printed only
                // then.
                var preview = SceneLoader.LoadedBuilding.FloorsBuilder.PreviewWall;
                if (preview != null)
                    _out.WriteLine($"Preview {Report.V(preview.StartCorner.Position)} -> {Report.V(preview.EndCorner.Position)}");
                break;
            case "rooms":
                Report.Rooms(_out, SceneLoader.LoadedBuilding);
                // A wall whose Mesh is null counts as not hidden, and a room with no floor mesh
                // prints "none".
                foreach (var room in Floor.Rooms)
                    _out.WriteLine($"  hash {RoomHashGenerator.CalculateHash(room.Ground)}: {room.Ground.Walls.Count} walls, {room.Ground.Walls.Count(w => w.Mesh?.GetComponent<WallHider>() != null)} hidden from outside, floor mesh {(room.Ground.Surface.Mesh == null ? "none" : room.Ground.Surface.Mesh.sharedMesh.vertexCount + " vertices")}");
                break;
            case "camera":
                var cam = _scene.Camera;
                _out.WriteLine($"Camera at {Report.V(cam.transform.position)}, size {Report.F(cam.orthographicSize)}, facing {Report.V(cam.transform.forward)}, mode {_scene.CameraModeHandler.Mode}");
                break;
            case "history":
                // GroupBy keeps the order in which each command type first appears, e.g.
                // "AddWallCommand x2, RemoveCornerCommand x1".
                _out.WriteLine("History: " + string.Join(", ", CommandsPool.CommandsHistory.GroupBy(c => c.GetType().Name).Select(g => $"{g.Key} x{g.Count()}")));
                break;
            case "buttons":
                // Null entries in the container are skipped.
                _out.WriteLine("Buttons: " + string.Join(", ", ButtonsContainer.GetButtons().Where(b => b != null).Select(b => $"{b.name} {(b.GetComponent<Image>().color == b.SelectedColor ? "selected" : "off")}")));
                break;
            case "hidden":
                var hiders = UnityEngine.Object.FindObjectsOfType<WallHider>();
                // A hider is counted when its MR is not enabled.
                _out.WriteLine($"Walls hidden from the observer: {hiders.Count(h => !h.MR.enabled)} of {hiders.Length}");
                break;
            case "fields":
                _out.WriteLine("Typed point: " + Report.V(CoordsFieldHandler.CurrentCoordinates));
                break;
            default: throw new ArgumentException($"Unknown print: {what}");
        }
    }
}
