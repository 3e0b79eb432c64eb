/*
 * Canvas view of a wall. Mesh reads and writes the source wall's mesh, so the two share one, and
 * AIFH is found among Rect's children on first use and cached.
 */
using UnityEngine;


namespace Garlarel
{
    public class CanvasWall : ICanvasDrawable, IMeshContainer
    {
        public Wall Source;
        public bool Codirectional;

        ArrowInputFieldHandler _aifh;
        public RectTransform Rect { get; set; }
        public MeshFilter Mesh
        {
            get => Source.Mesh;
            set => Source.Mesh = value;
        }
        public ArrowInputFieldHandler AIFH
        {
            get
            {
                if (_aifh == null)
                    _aifh = Rect.gameObject.GetComponentInChildren<ArrowInputFieldHandler>();
                return _aifh;
            }
        }

        public CanvasWall(Wall wall)
        {
            Source = wall;
        }
    }
}
