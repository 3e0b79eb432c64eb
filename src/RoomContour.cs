/*
 * Models a closed room outline as oriented walls with its floor or ceiling surface, and works out
 * how outlines nest. ContourChildsFinder tests every pair of contours by counting ray crossings,
 * gives each contour the innermost enclosing contour as Parent, then trims each ChildContours list
 * to direct children. UpdateGuid binds the contour to a loaded surface through its hash, and
 * UpdateWallHiding uses the nesting to add wall hiders only on top-level contours.
 */
using System.Collections.Generic;
using System.Linq;
using Garlarel.RoomBuilderModule.WallModifiers;
using UnityEngine;

public class RoomContour : Garlarel.BlackWindowHolder
{
    public List<OrientedWall> Walls;
    public Surface Surface;
    public RoomContour Parent;
    public List<RoomContour> ChildContours;
    public bool Clockwise { get; set; }

    public RoomContour()
    {
        Walls = new List<OrientedWall>();
        ChildContours = new List<RoomContour>();
        Surface = new Surface();
    }

    public void UpdateWallHiding()
    {
        foreach (OrientedWall wall in Walls)
        {
            // Only top-level contours get hiders, and a wall object that already has one is
            // skipped.
            if (wall.Mesh.gameObject.GetComponent<WallHider>() == null && Parent == null)
            {
                WallHider hider = wall.Mesh.gameObject.AddComponent<WallHider>();
                hider.MR = wall.Mesh.gameObject.GetComponent<MeshRenderer>();
                hider.WallDirection = wall.OutDirection;
            }
        }
    }

    public void UpdateGuid(bool isCeiling)
    {
        string hash = Garlarel.RoomHashGenerator.CalculateHash(this).ToUpper();
        // The hash maps to a pair of guids, floor first and ceiling second; the chosen guid must
        // be in LoadedSurfaces or the indexer throws.
        if (SceneLoading.CeramicFloorConverter.GroundCeilingHashes != null
            && SceneLoading.CeramicFloorConverter.GroundCeilingHashes.ContainsKey(hash))
        {
            var guids = SceneLoading.CeramicFloorConverter.GroundCeilingHashes[hash];
            string guid = isCeiling ? guids.Item2 : guids.Item1;
            Surface = GuidDictionary.LoadedSurfaces[guid];
        }
        else
        {
            // With no match the existing surface is kept and its guid is set to the empty guid.
            Surface.Ids.scene_guid = System.Guid.Empty.ToString().ToUpper();
        }
        Surface.IsFloor = !isCeiling;
    }

    /// <summary>
    /// Compares as sets: same wall count, and each wall matched by source and side in any order;
    /// matches are not consumed, so repeated walls are not counted.
    /// </summary>
    public bool IsEqualtTo(RoomContour contour)
    {
        if (Walls.Count != contour.Walls.Count)
            return false;

        foreach (OrientedWall wall in Walls)
        {
            bool found = false;
            foreach (OrientedWall otherWall in contour.Walls)
            {
                if (wall.Source == otherWall.Source && wall.Codirectional == otherWall.Codirectional)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
                return false;
        }
        return true;
    }
}

public static class ContourChildsFinder
{
    public static void SetChilds(List<RoomContour> contours)
    {
        foreach (RoomContour contour in contours)
        {
            var insideContours = GetContours(contour, contours);
            foreach (RoomContour contourInner in insideContours)
            {
                SetIfRelative(contour, contourInner);
            }
        }

        // Pruning pass: a holder keeps only contours whose Parent it is. If A holds B and B holds
        // C, C.Parent goes from A to B, so A keeps only B.
        foreach (RoomContour holder in contours)
        {
            foreach (RoomContour insider in holder.ChildContours.ToArray())
            {
                if (insider.Parent != holder)
                {
                    holder.ChildContours.Remove(insider);
                }
            }
        }
    }

    static void SetIfRelative(RoomContour holder, RoomContour insider)
    {
        if (CheckInnerLocation(holder, insider))
        {
            holder.ChildContours.Add(insider);
            if (insider.Parent == null)
            {
                insider.Parent = holder;
            }
            else
            {
                // Replaces the parent only when the new holder lies inside the current one, so
                // Parent ends at the innermost enclosing contour.
                if (CheckInnerLocation(insider.Parent, holder))
                {
                    insider.Parent = holder;
                }
            }
        }
    }

    static bool CheckInnerLocation(RoomContour holder, RoomContour insider)
    {
        // Each insider wall midpoint casts a ray along +x; an odd crossing count with holder walls
        // means inside, and any even count rejects the whole contour.
        foreach (var insiderWall in insider.Walls)
        {
            int intersectionCounter = 0;
            var middle = (insiderWall.StartPoint + insiderWall.EndPoint) / 2;
            var ray = new Ray(middle, Vector3.right);
            foreach (var holderWall in holder.Walls)
            {
                var plane = new Plane(holderWall.StartPoint, holderWall.EndPoint,
                    holderWall.EndPoint + Garlarel.SceneLoader.LoadedBuilding.Plane.normal);
                if (plane.Raycast(ray, out float distance))
                {
                    var intersectionPoint = ray.GetPoint(distance);
                    // A negative dot product means the hit lies strictly between the wall's
                    // endpoints; hits beyond either end are not counted.
                    if (Vector3.Dot(intersectionPoint - holderWall.EndPoint,
                        intersectionPoint - holderWall.StartPoint) < 0)
                        intersectionCounter++;
                }
            }
            if (intersectionCounter % 2 == 0)
                return false;
        }
        return true;
    }

    static List<RoomContour> GetContours(RoomContour except, List<RoomContour> list)
    {
        List<RoomContour> contours = new List<RoomContour>();
        foreach (RoomContour contour in list)
        {
            if (contour != except)
                contours.Add(contour);
        }
        return contours;
    }
}
