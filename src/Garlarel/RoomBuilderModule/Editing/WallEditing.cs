/*
 * Editing walls by size: how a wall's ends move when its size changes, which walls are locked,
 * the size labels of walls and rooms, and moving a corner while locked neighbours keep their
 * angle and length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Garlarel.RoomBuilderModule
{
    public enum WallChangeMethod
    {
        ChangeBoth,
        ChangeLeft,
        ChangeRight,
        Nothing
    }

    public static class WallLockedDictionary
    {
        public static Dictionary<Wall, bool> Locks = new Dictionary<Wall, bool>();
    }

    public static class WallMethodDictionary
    {
        public static Dictionary<Wall, WallChangeMethod> Methods = new Dictionary<Wall, WallChangeMethod>();
    }

    public class HandledSizeChanged : EventArgs
    {
        public Wall Wall;
        public float NewSize;

        public HandledSizeChanged(Wall wall, float newSize)
        {
            Wall = wall;
            NewSize = newSize;
        }
    }

    public static class WallNeedAngleSetter
    {
        /// <summary>
        /// Moves the corner of the edited wall to the new position, and every other wall on that
        /// corner keeps its angle: its far corner moves by the part of the shift across it, so it
        /// only grows or shrinks along its own line. A locked wall keeps its length too, so its far
        /// corner moves by the whole shift.
        /// </summary>
        public static void RestoreAngles(Wall wall, WallCorner corner, Vector3 newPosition, Floor floor, Dictionary<Wall, bool> locks)
        {
            var delta = newPosition - corner.Position;
            corner.Position = newPosition;
            foreach (var other in corner.Walls.Where(w => w != wall).ToList())
            {
                var far = other.StartCorner == corner ? other.EndCorner : other.StartCorner;
                var along = (far.Position - (corner.Position - delta)).normalized;
                locks.TryGetValue(other, out var locked);
                far.Position += locked ? delta : delta - Vector3.Project(delta, along);
            }
        }
    }

    /// <summary>
    /// Size labels of the floor being edited: each room's area, and for each wall a canvas label
    /// with its length in a field and toggles for which ends move and for the lock. A size typed
    /// for a wall is handed on through SizeChanged; the toggles set the wall's change method and
    /// lock.
    /// </summary>
    public class CanvasSizesManager
    {
        public event EventHandler<HandledSizeChanged> SizeChanged;
        public event EventHandler<LiveCanvasModule.HandledWallMethodChanged> WallMethodChanged;
        public List<Vector3> Points = new List<Vector3>();
        public float Height;
        public Dictionary<Wall, CanvasWall> WallLabels = new Dictionary<Wall, CanvasWall>();
        public Dictionary<Room, string> RoomLabels = new Dictionary<Room, string>();

        public void SetPoints(List<Vector3> points, float height)
        {
            Points = points;
            Height = height;
        }

        public void ChangeSize(Wall wall, float newSize) => SizeChanged?.Invoke(this, new HandledSizeChanged(wall, newSize));

        public void UpdateWallDisplaying(Wall wall)
        {
            if (!WallLabels.TryGetValue(wall, out var label))
                WallLabels[wall] = label = CreateLabel(wall);
            label.AIFH.Field.SetTextWithoutNotify(Vector3.Distance(wall.StartCorner.Position, wall.EndCorner.Position).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
        }

        private CanvasWall CreateLabel(Wall wall)
        {
            var go = new GameObject("Size label", typeof(RectTransform));
            var label = new CanvasWall(wall) { Rect = go.GetComponent<RectTransform>() };
            var handler = go.AddComponent<ArrowInputFieldHandler>();
            handler.Field = go.AddComponent<UnityEngine.UI.InputField>();
            handler.Wall = wall;
            handler.SizesManager = this;
            UnityEngine.UI.Toggle Toggle(string name, bool on)
            {
                var toggle = new GameObject(name).AddComponent<UnityEngine.UI.Toggle>();
                toggle.transform.SetParent(go.transform, false);
                toggle.isOn = on;
                return toggle;
            }
            var left = Toggle("Left", true);
            var right = Toggle("Right", true);
            void MethodToggled(bool _) => ChangeMethod(new LiveCanvasModule.CanvasDrawing.RawWallMethodChanged(left, right, label.Rect));
            left.onValueChanged.AddListener(MethodToggled);
            right.onValueChanged.AddListener(MethodToggled);
            Toggle("Lock", false).onValueChanged.AddListener(locked => WallLockedDictionary.Locks[wall] = locked);
            go.AddComponent<SizeDrawing.Inputs.StaticInputs.StaticField>();
            go.AddComponent<SizeDrawRelativeControl>().RelativeToggle = Toggle("Relative", false);
            return label;
        }

        /// <summary>
        /// Finds the wall whose label sent the toggles and gives it the method they ask for.
        /// </summary>
        public void ChangeMethod(LiveCanvasModule.CanvasDrawing.RawWallMethodChanged raw)
        {
            var label = WallLabels.Values.FirstOrDefault(l => l.Rect == raw.Rect);
            if (label == null)
                return;
            var handled = new LiveCanvasModule.HandledWallMethodChanged(label.Source, raw.Method);
            WallMethodDictionary.Methods[handled.Wall] = handled.Method;
            WallMethodChanged?.Invoke(this, handled);
        }

        public void UpdateRoomDisplaying(Room room)
        {
            var points = room.Ground.Walls.Select(w => w.StartPoint).ToList();
            float area = 0;
            for (int i = 0; i < points.Count; i++)
                area += points[i].x * points[(i + 1) % points.Count].z - points[(i + 1) % points.Count].x * points[i].z;
            RoomLabels[room] = Mathf.Abs(area / 2).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }

        public void Clear()
        {
            Points = new List<Vector3>();
        }
    }
}

namespace Garlarel
{
    using Garlarel.LiveCanvasModule.CanvasDrawing.InputFields;
    using Garlarel.RoomBuilderModule;
    using UnityEngine.UI;

    /// <summary>
    /// The size field of a wall on the canvas; a number typed into it (a comma is the decimal
    /// mark) asks the size manager for that wall size.
    /// </summary>
    public class ArrowInputFieldHandler : MonoBehaviour
    {
        public InputField Field;
        public Wall Wall;
        public CanvasSizesManager SizesManager;

        private void Start()
        {
            Field.onValidateInput = (text, index, symbol) => InputFieldFunctions.Validate(symbol);
            Field.onEndEdit.AddListener(OnEndEdit);
        }

        /// <summary>
        /// A relative field adds the typed size to the wall's length.
        /// </summary>
        private void OnEndEdit(string text)
        {
            if (!float.TryParse(text.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var size))
                return;
            var staticField = GetComponent<SizeDrawing.Inputs.StaticInputs.StaticField>();
            if (staticField != null && staticField.Relative)
                size += Vector3.Distance(Wall.StartCorner.Position, Wall.EndCorner.Position);
            SizesManager.ChangeSize(Wall, size);
        }
    }

    /// <summary>
    /// The position fields of an object on the canvas; typed x and y move the object on the floor.
    /// </summary>
    public class ObjectInputFieldHandler : MonoBehaviour
    {
        public InputField X;
        public InputField Y;
        public CanvasObject Target;

        private void Start()
        {
            X.onEndEdit.AddListener(_ => Move());
            Y.onEndEdit.AddListener(_ => Move());
        }

        private void Move()
        {
            var p = Target.Object.transform.position;
            if (float.TryParse(X.text.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var x))
                p.x = x;
            if (float.TryParse(Y.text.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var y))
                p.z = y;
            Target.Object.transform.position = p;
        }
    }
}
