/*
 * A wall between two corners, with thickness offsets, front and back surfaces, doorways and its
 * floor; its guid setter keeps the guid registry pointing at the wall.
 */
using Garlarel;
using Garlarel.SceneManagement.DTOs;
using System.Collections.Generic;
using UnityEngine;

public class Wall : IMeshContainer, IGuidHolder
{
    public MeshCollider MeshCollider;

    private string _guid;
    public MeshFilter Mesh { get; set; }
    public string Guid
    {
        get
        {
            return _guid;
        }
        set
        {
            // The old key is kept but set to null, and the new key maps to this wall only if it
            // already exists; nothing is added.
            if (GuidDictionary.ObjectsWithGuid.ContainsKey(_guid))
                GuidDictionary.ObjectsWithGuid[_guid] = null;
            _guid = value;
            if (GuidDictionary.ObjectsWithGuid.ContainsKey(_guid))
                GuidDictionary.ObjectsWithGuid[_guid] = this;
        }
    }
    public WallCorner StartCorner { get; set; }
    public WallCorner EndCorner { get; set; }
    public WallPoints WallPoints;
    public Surface Front;
    public Surface Back;
    public Floor Floor;
    public List<IDoorway> Doorways;

    public Wall(WallCorner start, WallCorner end, float leftOffset, float rightOffset, Floor floor = null)
    {
        StartCorner = start;
        EndCorner = end;
        WallPoints = new WallPoints(this, leftOffset, rightOffset);
        Front = new Surface();
        Back = new Surface();
        _guid = "not filled";
        Doorways = new List<IDoorway>();
        Floor = floor;
    }
}
