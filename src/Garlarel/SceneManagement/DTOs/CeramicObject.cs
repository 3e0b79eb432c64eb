/*
 * Holds one deserialized scene object: ids, guids and names for itself and its parent, a mesh
 * name, material references, visibility, a placement matrix and a teleport-area flag.
 */
using System;
using Garlarel.DataManagement;
using Garlarel.Utils;
using Garlarel.UnityWrappers;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicObject
    {
        public string id;
        public string name;
        public string parent;
        public string parent_id;
        public Guid? guid;
        public Guid? parent_guid;
        public string mesh;
        public string[] materials;
        public bool visible;
        public CeramicMatrix4x4 matrix;
        public bool is_teleport_area;
        public string @class;
    }
}
