using System.IO;
using System.Linq;
using Garlarel;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SceneLoadingTests
{
    [Fact]
    public void LoadsTheSampleSceneFromDisk()
    {
        var scene = MainScene.Create();
        var task = scene.LocalSceneLoader.LoadScene(Path.Combine(Program.Samples, "Sample_Room.jscene"), Path.Combine(Program.Samples, "Sample_Room"));
        Assert.True(Program.Await(task));

        var table = GameObject.Find("Table meshPart");
        Assert.Equal(36, table.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.Equal("Wood", table.GetComponent<MeshRenderer>().sharedMaterial.name);
        var room = SceneLoader.LoadedBuilding.Floors[0].Rooms.Single(r => !r.Ground.Clockwise);
        Assert.Equal(GuidDictionary.LoadedSurfaces.Values.First(s => s.Mesh.GetComponent<MeshRenderer>().sharedMaterial.name == "Tile1"), room.Ground.Surface);
        Assert.Equal(new Vector3(2, 2.5f, 1.5f), LoadedSceneData.Lights.Single(l => l.Item2.name == "Ceiling lamp").Item1.transform.position);
    }
}
