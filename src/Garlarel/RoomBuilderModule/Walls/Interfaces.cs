/*
 * Small contracts shared by the room parts: an object with a mesh, an object registered by guid,
 * a doorway cut into a wall, and a part drawn on the live canvas. BlackWindowHolder is a face that
 * can carry a black window.
 */
using UnityEngine;

namespace Garlarel
{
    public interface IMeshContainer
    {
        MeshFilter Mesh { get; set; }
    }

    public interface IGuidHolder
    {
        string Guid { get; }
    }

    public interface IDoorway
    {
        Polygon Polygon { get; }
    }

    public interface ICanvasDrawable
    {
        RectTransform Rect { get; set; }
    }

    public class BlackWindowHolder : IMeshContainer
    {
        public MeshFilter Mesh { get; set; }
        public BlackWindow BlackWindow;
    }
}
