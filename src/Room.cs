/*
 * Pairs a ground contour with a copied ceiling contour and binds each to its floor or ceiling
 * surface; UpdateInsideWalls recomputes the ground wall polygons.
 */
using Garlarel;
using UnityEngine;

public class Room
{
    public RoomContour Ground;
    public RoomContour Ceiling;

    public Room(RoomContour contour)
    {
        Ground = contour;
        Ground.UpdateGuid(false);
        Ceiling = Copier.CopyRoomContour(contour);
        Ceiling.UpdateGuid(true);
    }

    public void UpdateInsideWalls()
    {
        foreach (var wall in Ground.Walls)
        {
            WallPolygonUpdater.UpdatePolygon(wall);
        }
    }
}
