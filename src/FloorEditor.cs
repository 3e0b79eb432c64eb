/*
 * Keeps a floor's walls, floor and ceiling meshes and size labels in step with edits. The
 * constructor registers every wall as unlocked with ChangeBoth, passes the wall end points and
 * height to CanvasSizesManager, and rebuilds the room once. A size entered for a wall moves one or
 * both corners along the wall line. UpdateRoom then rebuilds walls before surfaces and centers
 * camera rotation on the average of the wall midpoints.
 */
using Garlarel;
using Garlarel.RoomBuilderModule;
using Garlarel.SceneManagement.Loading;
using MeshBuilding.MeshFactory;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FloorEditor
{
    public static event Action<Surface> CeilingUpdated;

    public Floor Floor;
    public CanvasSizesManager CanvasSizesManager;

    public FloorEditor(Floor floor)
    {
        CanvasSizesManager = new CanvasSizesManager();
        Floor = floor;

        foreach (var wall in floor.Walls)
        {
            // Dictionary.Add throws if the wall is already registered, so registering the same
            // wall twice throws.
            WallLockedDictionary.Locks.Add(wall, false);
            WallMethodDictionary.Methods.Add(wall, WallChangeMethod.ChangeBoth);
        }

        List<Vector3> point = new List<Vector3>();
        foreach (var wall in Floor.Walls)
        {
            point.Add(wall.EndCorner.Position);
        }

        CanvasSizesManager.SetPoints(point, floor.Height);
        CanvasSizesManager.SizeChanged += WallSizeChanged;

        // UpdateRoom also runs whenever windows finish loading.
        CeramicSceneLoader.WindowsLoaded += UpdateRoom;
        UpdateRoom();
        CanvasSizesManager.Clear();
    }

    void WallSizeChanged(object sender, HandledSizeChanged e)
    {
        // Walls that are unknown or locked ignore size changes.
        if (!WallLockedDictionary.Locks.ContainsKey(e.Wall) || WallLockedDictionary.Locks[e.Wall])
        {
            return;
        }
        WallCorner leftWallCorner = e.Wall.StartCorner;
        WallCorner rightWallCorner = e.Wall.EndCorner;

        // Orders the corners by x, and on a tie the end corner counts as left; wallVector then
        // points from left to right.
        WallCorner leftWall = leftWallCorner.Position.x < rightWallCorner.Position.x ? leftWallCorner : rightWallCorner;
        WallCorner rightWall = (leftWallCorner == leftWall) ? rightWallCorner : leftWallCorner;

        Vector3 wallVector = (rightWall.Position - leftWall.Position).normalized;


        switch (WallMethodDictionary.Methods[e.Wall])
        {
            case WallChangeMethod.ChangeBoth:
                // Keeps the midpoint: ends at x 0 and 4 with a new size of 6 give a midpoint of 2
                // and corners at -1 and 5.
                Vector3 wallMid = (leftWall.Position + rightWall.Position) / 2;
                Vector3 leftWallPoint = wallMid - wallVector * (e.NewSize / 2);
                Vector3 rightWallPoint = wallMid + wallVector * (e.NewSize / 2);

                // Sizes under 0.1 leave the wall unchanged, though UpdateRoom still runs.
                if (Vector3.Distance(leftWallPoint, rightWallPoint) >= 0.1)
                {
                    WallNeedAngleSetter.RestoreAngles(e.Wall, leftWall, leftWallPoint, Floor, WallLockedDictionary.Locks);
                    WallNeedAngleSetter.RestoreAngles(e.Wall, rightWall, rightWallPoint, Floor, WallLockedDictionary.Locks);
                }
                break;
            case WallChangeMethod.ChangeLeft:
                // Keeps the right corner fixed and places the left one back along the wall at the
                // new size.
                Vector3 rightWallOldPos = rightWall.Position;
                Vector3 leftWallNewPos = rightWall.Position - wallVector * e.NewSize;

                if (Vector3.Distance(rightWallOldPos, leftWallNewPos) >= 0.1)
                {
                    WallNeedAngleSetter.RestoreAngles(e.Wall, leftWall, leftWallNewPos, Floor, WallLockedDictionary.Locks);
                }
                break;
            case WallChangeMethod.ChangeRight:
                // Keeps the left corner fixed and places the right one out along the wall at the
                // new size.
                Vector3 leftWallOldPos = leftWall.Position;
                Vector3 rightWallNewPos = leftWallOldPos + (wallVector * e.NewSize);

                if (Vector3.Distance(leftWallOldPos, rightWallNewPos) >= 0.1)
                {
                    WallNeedAngleSetter.RestoreAngles(e.Wall, rightWall, rightWallNewPos, Floor, WallLockedDictionary.Locks);
                }
                break;
        }
        UpdateRoom();
    }
    public void UpdateRoom()
    {
        UpdateWalls();
        UpdateFloor();
        // With no walls the center sits at floor height. Otherwise it is the average of the wall
        // midpoints: midpoints (0,0,0) and (2,0,0) give (1,0,0).
        Vector3 center = Vector3.zero;
        if (Floor.Walls.Count == 0)
            center.y = Floor.Height;
        else
        {
            foreach (Wall wall in Floor.Walls)
            {
                center += (wall.StartCorner.Position + wall.EndCorner.Position) / 2;
            }
            center = center / Floor.Walls.Count;
        }
        Garlarel.CameraScripts.RotateAroundCamera.SetRotationCenter(center);
    }

    void UpdateCorners()
    {
        foreach (WallCorner corner in Floor.CornerCollection.WallCorners)
        {
            Mesh mesh;
            Corner.UpdateMesh(corner, out mesh);
        }
    }

    void UpdateFloor()
    {
        foreach (Room room in Floor.Rooms)
        {
            Mesh mesh;
            foreach (OrientedWall wall in room.Ground.Walls)
            {
                MeshBuilding.MeshFactory.Surface.UpdateMesh(wall.Surface, out mesh);
                // The windows on a rebuilt wall face follow its new outline.
                WindowsChanging.SurfaceWindowsChanger.Change(wall.Surface);
            }
            if (!room.Ground.Clockwise)
            {
                // The RoomContour factory reads static flags, so they are set before each call:
                // floor at height 0, then ceiling raised by Floor.Height. The flags stay in the
                // ceiling state afterward.
                MeshBuilding.MeshFactory.RoomContour.IsCeiling = false;
                MeshBuilding.MeshFactory.RoomContour.AddHeight = 0;
                MeshBuilding.MeshFactory.RoomContour.UpdateMesh(room.Ground, out mesh);
                MeshBuilding.MeshFactory.RoomContour.IsCeiling = true;
                MeshBuilding.MeshFactory.RoomContour.AddHeight = Floor.Height;
                MeshBuilding.MeshFactory.RoomContour.UpdateMesh(room.Ceiling, out mesh);
                CeilingUpdated?.Invoke(room.Ceiling.Surface);
                CanvasSizesManager.UpdateRoomDisplaying(room);
            }
        }
    }
    void UpdateWalls()
    {
        // Wall height is static and is set before any 3D wall mesh is built.
        Wall3D.WallHeight = Floor.Height;
        foreach (Room room in Floor.Rooms)
        {
            // A wall on two contours is rebuilt once for each.
            foreach (OrientedWall wall in room.Ground.Walls)
            {
                WallPolygonUpdater.UpdatePolygon(wall);
                CanvasSizesManager.UpdateWallDisplaying(wall.Source);
                Mesh mesh;
                Wall3D.UpdateMesh(wall.Source, out mesh);
            }
        }
    }
}
