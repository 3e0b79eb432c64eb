/*
 * The remaining records of a saved scene: a texture reference, the environment's cubemap images,
 * a box given by two corners, a floor of the plan with its walls and rooms, a window or inset area,
 * a box, a light, and the kinds of surfaces, areas, lights and tile rows.
 */
using System.Collections.Generic;

namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicMapInfo
    {
        public string filename;
    }

    public class CeramicEnvironment
    {
        /// <summary>
        /// Six images in CubemapFace order: +x, -x, +y, -y, +z, -z.
        /// </summary>
        public List<string> cubemap_images = new List<string>();
    }

    public class CeramicBounds
    {
        public CeramicVector3 min;
        public CeramicVector3 max;
    }

    public class CeramicFloor
    {
        public string name;
        public float height;
        public CeramicWall[] walls;
        public Dictionary<string, CeramicRoom> rooms;
    }

    public enum CeramicAreaType
    {
        Black,
        Green,
        Yellow,
        Inset
    }

    /// <summary>
    /// A window or inset on a surface: its outline is the named contour, placed by the matrix in
    /// its parent's frame.
    /// </summary>
    public class CeramicArea
    {
        public string id;
        public string parent_id;
        public string guid;
        public string parent_guid;
        public string name;
        public CeramicAreaType type;
        public string shape;
        public string cliped_shape;
        public CeramicMatrix4x4 matrix;
        public string material;
    }

    public class CeramicBox
    {
        public string guid;
        public string parent_guid;
        public string name;
        public string shape;
        public CeramicMatrix4x4 matrix;
    }

    public enum CeramicLightType
    {
        Point,
        Spot,
        Directional,
        Area
    }

    public class CeramicLight
    {
        public string name;
        public CeramicLightType type;
        public float power;
        public CeramicMatrix4x4 matrix;
    }

    public enum CeramicSurfaceType
    {
        Face,
        Canvas
    }

    public enum RowType
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// The places of one tile's cells along a row, in the row's own frame.
    /// </summary>
    public class CeramicCellCollection : List<CeramicVector2>
    {
    }
}
