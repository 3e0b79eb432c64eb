/*
 * Windows cut into a surface, each a flat polygon in its own transform's XY plane. A black window
 * follows its surface's outline, green windows sit inside a black one and yellow windows inside a
 * green one; an inset is a separate piece laid on a surface. Init meshes the polygon and gives the
 * collider the same mesh.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Garlarel
{
    public interface ITransformedContour
    {
        CoordinateSystem CoordinateSystem { get; }
        List<Contour> GetContours();
    }

    /// <summary>
    /// A snapshot of a window's outline with the frame it was in.
    /// </summary>
    public class TransformedContour : ITransformedContour
    {
        private readonly List<Contour> _contours;
        public CoordinateSystem CoordinateSystem { get; }

        public TransformedContour(CoordinateSystem coordinateSystem, List<Contour> contours)
        {
            CoordinateSystem = coordinateSystem;
            _contours = contours;
        }

        public List<Contour> GetContours() => _contours;
    }

    public abstract class AbstractWindow : MonoBehaviour, ITransformedContour
    {
        public Polygon Polygon = new Polygon();
        public MeshCollider Collider;

        public CoordinateSystem CoordinateSystem => new CoordinateSystem(transform.localToWorldMatrix);

        public List<Contour> GetContours() => Polygon.Contours;

        public virtual void Init()
        {
            var mesh = Polygon.Triangulate();
            GetComponent<MeshFilter>().sharedMesh = mesh;
            Collider.sharedMesh = mesh;
        }
    }

    public class BlackWindow : AbstractWindow
    {
        private readonly List<GreenWindow> _greenWindows = new List<GreenWindow>();

        public int GreenWindowCount => _greenWindows.Count;

        public IEnumerable<GreenWindow> GetGreenWindows() => _greenWindows.ToList();

        public void AddGreenWindow(GreenWindow window)
        {
            _greenWindows.Add(window);
            window.Parent = this;
        }
    }

    public class GreenWindow : AbstractWindow
    {
        private readonly List<YellowWindow> _yellowWindows = new List<YellowWindow>();
        public BlackWindow Parent;

        public int YellowWindowCount => _yellowWindows.Count;

        public IEnumerable<YellowWindow> GetYellowWindows() => _yellowWindows.ToList();

        public void AddYellowWindow(YellowWindow window)
        {
            _yellowWindows.Add(window);
            window.Parent = this;
        }
    }

    public class YellowWindow : AbstractWindow
    {
        public const float GrowStep = 0.01f;
        public GreenWindow Parent;

        public override void Init()
        {
            var mode = Core.SettingsProvider.Settings?.YellowWindowUpdateMode ?? YellowWindowUpdateMode.OnLoad;
            if (mode.HasFlag(YellowWindowUpdateMode.OnLoad))
                GrowAndCut(int.MaxValue);
            base.Init();
        }

        /// <summary>
        /// Cuts the outline to the green window's width and grows its top, GrowStep at a time and
        /// at most maxSteps times, up to the next yellow window above or the green window's top.
        /// </summary>
        public void GrowAndCut(int maxSteps)
        {
            if (Parent == null || Polygon.Contours.Count == 0)
                return;
            var frame = CoordinateSystem;
            var green = Parent.GetContours().SelectMany(c => c.Vertices)
                .Select(p => (Vector2)frame.TransformPointFromCoordSys(p.Position, Parent.CoordinateSystem)).ToList();
            if (green.Count == 0)
                return;
            float minX = green.Min(p => p.x), maxX = green.Max(p => p.x), top = green.Max(p => p.y);
            var points = Polygon.Contours[0].Vertices;
            var ownTop = points.Max(p => p.Position.y);
            foreach (var other in Parent.GetYellowWindows().Where(w => w != this))
                foreach (var p in other.GetContours().SelectMany(c => c.Vertices))
                {
                    var q = frame.TransformPointFromCoordSys(p.Position, other.CoordinateSystem);
                    if (q.y >= ownTop - 1E-4f && q.y < top)
                        top = q.y;
                }
            var steps = System.Math.Min((long)maxSteps, (long)System.Math.Ceiling((top - ownTop) / GrowStep - 1E-4f));
            var newTop = System.Math.Min(top, ownTop + System.Math.Max(0, steps) * GrowStep);
            foreach (var p in points)
            {
                var x = Mathf.Clamp(p.Position.x, minX, maxX);
                var y = Mathf.Abs(p.Position.y - ownTop) < 1E-4f ? newTop : Mathf.Min(p.Position.y, newTop);
                p.Position = new Vector2(x, y);
            }
        }
    }

    public class Inset : AbstractWindow
    {
    }
}
