/*
 * Builds meshes for a floor: 2D wall meshes, plus wall surface and floor meshes for rooms whose
 * ground contour is not clockwise. It also rebuilds the wall preview shown while drawing.
 */
using Garlarel;
using MeshBuilding.MeshFactory;
using UnityEngine;

public class FloorMeshBuilder
{
    public static event System.Action<Wall> OnPreviewWallUpdated;

    public void BuildWalls(Floor floor)
    {
        foreach (var wall in floor.Walls)
        {
            Mesh mesh;
            Wall2D.UpdateMesh(wall, out mesh);
        }
    }

    public void BuildRooms(Floor floor)
    {
        foreach (var room in floor.Rooms)
        {
            if (!room.Ground.Clockwise)
            {
                Mesh mesh;
                foreach (var wall in room.Ground.Walls)
                {
                    WallPolygonUpdater.UpdatePolygon(wall);
                    MeshBuilding.MeshFactory.Surface.UpdateMesh(wall.Surface, out mesh);
                }

                // The factory's static flags may still hold the floor editor's ceiling state.
                MeshBuilding.MeshFactory.RoomContour.IsCeiling = false;
                MeshBuilding.MeshFactory.RoomContour.AddHeight = 0;
                MeshBuilding.MeshFactory.RoomContour.UpdateMesh(room.Ground, out mesh);
            }
        }
    }

    public Wall RecreatePreviewWall(WallCorner start, WallCorner end, Wall oldWall)
    {
        // The old preview's mesh object is destroyed before a new wall is made with the current
        // thickness settings.
        if (oldWall != null && oldWall.Mesh != null)
            MonoBehaviour.Destroy(oldWall.Mesh.gameObject);
        var previewWall = new Wall(start, end, WallThicknessSetter.LeftThickness, WallThicknessSetter.RightThickness, oldWall?.Floor);
        Mesh mesh;
        Wall2D.UpdateMesh(previewWall, out mesh);
        previewWall.Mesh.gameObject.name = "PREVIEW";
        return previewWall;
    }

    public void UpdatePreviewWall(Wall previewWall)
    {
        
        // The preview is attached to its start corner only while the sibling meshes rebuild and
        // the event fires, then it is removed, so the corner does not keep it among its walls.
        previewWall.StartCorner.AddWall(previewWall);
        foreach (Wall siblingWall in previewWall.StartCorner.Walls)
        {
            Mesh mesh;
            Wall2D.UpdateMesh(siblingWall, out mesh);
        }
        OnPreviewWallUpdated.Invoke(previewWall);
        previewWall.StartCorner.RemoveWall(previewWall);
    }
}
