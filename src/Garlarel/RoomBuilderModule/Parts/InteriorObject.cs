/*
 * Pairs a scene GameObject with the Surface it belongs to.
 */
using UnityEngine;

namespace Garlarel.RoomBuilderModule.Parts
{
    public class InteriorObject 
    {
        public GameObject Object;
        public Surface    Surface;
    }
}
