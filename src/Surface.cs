/*
 * Holds one floor, ceiling or wall face: its ids, coordinate frame, rotation, polygon, material
 * and boxes. It is built either empty or from a loaded ceramic surface. Every instance subscribes
 * to the surface visibility toggle, which shows or hides the surface unless it is a floor.
 */
using Garlarel;
using Garlarel.RoomBuilderModule.Parts;
using Garlarel.SceneManagement;
using Garlarel.SceneManagement.DTOs;
using Garlarel.Tools;
using System.Collections.Generic;
using UnityEngine;

public class Surface : BlackWindowHolder, IGuidHolder
{
    public bool IsFloor;
    public string Guid
    {
        get => Ids.scene_guid;
        // Setting the guid is handed to SurfaceGuidSetter rather than written here.
        set => SurfaceGuidSetter.SetGuid(value, this);
    }

    public CoordinateSystem CoordinateSystem;
    public Quaternion Rotation;

    public Polygon Polygon;
    public WallIds Ids;

    public Material Material;
    public MeshCollider MeshCollider;

    public List<Box> Boxes;
    public bool Visible;

    public CeramicSurfaceType Type;
    public Surface()
    {
        Ids = new WallIds();
        Visible = true;
        Type = CeramicSurfaceType.Face;
        Boxes = new List<Box>();
        // The static event keeps a reference to each surface until a toggle finds its mesh object
        // destroyed.
        BuildModeToggle.OnSurfacesVisionChange += VisionChange;
    }

    public Surface(CeramicSurface ceramicSurface) : this()
    {
        Ids.scene_guid = ceramicSurface.guid;
        Visible = ceramicSurface.visible;
        Type = ceramicSurface.type;

        // Converts the matrix from Z-up right-handed to Y-up left-handed and subtracts the scene
        // offset from its translation column.
        var matrix = ceramicSurface.matrix.ToUnityMatrix(CoordinateSystemOrientation.YUpLeftHanded, CoordinateSystemOrientation.ZUpRightHanded);
        var position = matrix.GetColumn(3);
        position -= (Vector4)SceneLoader.SceneOffset;
        matrix.SetColumn(3, position);
        CoordinateSystem = new CoordinateSystem(matrix);
        var sceneMatrix = ceramicSurface.matrix.ToUnityMatrix(CoordinateSystemOrientation.ZUpRightHanded);

        var yAxis = sceneMatrix.GetColumn(1);
        var zAxis = sceneMatrix.GetColumn(2);
        // Looks along the negative second column, with the third column as up.
        Rotation = Quaternion.LookRotation(-yAxis, zAxis);

        if (ceramicSurface.Material != null)
        {
            // An unknown material name leaves Material null.
            if (Garlarel.DataManagement.CeramicObjectsStorage.Instance.Materials.TryGetValue(ceramicSurface.Material, out Material material))
                Material = material;
        }
    }

    void VisionChange(bool value)
    {
        // A surface whose mesh object was destroyed is discarded and stops listening.
        if (Mesh is not null && Mesh == null)
        {
            BuildModeToggle.OnSurfacesVisionChange -= VisionChange;
            return;
        }
        if (!this.IsFloor)
            if (Mesh != null)
                Mesh.gameObject.SetActive(value);
    }
}
