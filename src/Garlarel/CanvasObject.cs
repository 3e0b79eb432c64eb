/*
 * Ties a scene object to its surface for the canvas. The mesh filter is taken from the object at
 * construction, and the input field handler is looked up on Rect's object on first use and cached,
 * so Rect must be set before OIFH is read.
 */
using UnityEngine;


namespace Garlarel
{
    public class CanvasObject : ICanvasDrawable, IMeshContainer
    {
        ObjectInputFieldHandler _oifh;
        public RectTransform Rect { get; set; }
        public MeshFilter Mesh { get; set; }
        public ObjectInputFieldHandler OIFH
        {
            get
            {
                if (_oifh == null)
                {
                    _oifh = Rect.gameObject.GetComponent<ObjectInputFieldHandler>();
                }
                return _oifh;
            }
        }
        public GameObject Object;
        public Surface Surface;

        public CanvasObject(GameObject obj, Surface surface)
        {
            Object = obj;
            Surface = surface;
            Mesh = obj.GetComponent<MeshFilter>();
        }
    }
}
