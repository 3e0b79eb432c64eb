/*
 * A guid-identified part that groups surfaces, with named front and back surfaces and holes, and
 * its mesh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Garlarel.RoomBuilderModule.Parts
{
    public class Box : IGuidHolder, IMeshContainer
    {
        public List<Surface> Surfaces;
        public Surface FrontSurface;
        public Surface FrontHole;
        public Surface BackSurface;
        public Surface BackHole;

        public string             ParentGuid;
        /// <summary>
        /// Set only by the constructor, so a box keeps its guid for life.
        /// </summary>
        public string             Guid      { get; private set; }
        public MeshFilter         Mesh      { get; set; }

        public Box(string guid)
        {
            Surfaces = new List<Surface>();
            Guid = guid;
        }
    }
}
