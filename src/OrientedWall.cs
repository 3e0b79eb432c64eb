/*
 * Views a wall from one side so that contours can walk it in a fixed direction. The Codirectional
 * flag picks the front or back surface and ids, that side's end points, and the outward direction.
 */
using Garlarel;
using Garlarel.SceneManagement.DTOs;
using UnityEngine;

public class OrientedWall : IMeshContainer
{
    public Wall Source;
    public bool Codirectional;

    public Surface Surface
    {
        get
        {
            if (Codirectional)
                return Source.Front;
            return Source.Back;
        }
    }

    public WallIds Ids
    {
        get
        {
            if (!Codirectional)
                return Source.Back.Ids;
            return Source.Front.Ids;
        }
    }

    public MeshFilter Mesh
    {
        get => Source.Mesh;
        set => Source.Mesh = value;
    }

    public Vector3 StartPoint
    {
        get
        {
            // The back side runs from the left end to the left start, reversed against the front's
            // run from right start to right end.
            if (!Codirectional)
                return Source.WallPoints.LeftEnd;
            return Source.WallPoints.RightStart;
        }
    }

    public Vector3 EndPoint
    {
        get
        {
            if (!Codirectional)
                return Source.WallPoints.LeftStart;
            return Source.WallPoints.RightEnd;
        }
    }
    public Vector3 OutDirection
    {
        get
        {
            // The vector between the default right and left ends, with its sign flipped by side.
            if (!Codirectional)
                return Source.WallPoints.Default_LeftEnd - Source.WallPoints.Default_RightEnd;
            return Source.WallPoints.Default_RightEnd - Source.WallPoints.Default_LeftEnd;
        }
    }

    public OrientedWall(Wall source, bool codirectional)
    {
        Source = source;
        Codirectional = codirectional;
    }
}
