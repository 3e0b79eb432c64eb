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
    /// Size labels of the floor being edited: each wall's length and each room's area. A size typed
    /// for a wall is handed on through SizeChanged.
    /// </summary>
    public class CanvasSizesManager
    {
        public event EventHandler<HandledSizeChanged> SizeChanged;
        public List<Vector3> Points = new List<Vector3>();
        public float Height;
        public Dictionary<Wall, string> WallLabels = new Dictionary<Wall, string>();
        public Dictionary<Room, string> RoomLabels = new Dictionary<Room, string>();

        public void SetPoints(List<Vector3> points, float height)
        {
            Points = points;
            Height = height;
        }

        public void ChangeSize(Wall wall, float newSize) => SizeChanged?.Invoke(this, new HandledSizeChanged(wall, newSize));

        public void UpdateWallDisplaying(Wall wall)
        {
            WallLabels[wall] = Vector3.Distance(wall.StartCorner.Position, wall.EndCorner.Position).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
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
            Field.onValidateInput = (text, index, symbol) => InputFieldFunctions.MyValidate(symbol);
            Field.onEndEdit.AddListener(OnEndEdit);
        }

        private void OnEndEdit(string text)
        {
            if (float.TryParse(text.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var size))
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
