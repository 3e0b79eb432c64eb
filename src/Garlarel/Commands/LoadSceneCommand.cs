/*
 * The load_scene command of the TCP channel: loads jscene with the resources at resource_path from
 * disk, then answers on the command's packet with what was built, or with replyCode -1 and the
 * reason.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Garlarel.Capsules;
using Garlarel.DataManagement;
using Garlarel.Network.DTOs;
using UnityEngine;

namespace Garlarel.Commands
{
    public interface IExecutionContext
    {
    }

    public class LoadSceneCommand : Command
    {
        public string jscene;
        public string resource_path;

        public async Task ExecuteAsync(BaseContext context, Settings settings)
        {
            var loader = context.TCP.SceneLoader;
            if (jscene == null || resource_path == null || !File.Exists(jscene) || !Directory.Exists(resource_path))
            {
                context.TCP.SendData(new Response { replyCode = "-1", replyText = $"Scene \"{jscene}\" or folder \"{resource_path}\" not found." }, context.PacketId);
                return;
            }
            loader.PathToJson = jscene;
            loader.PathToResourcesFolder = resource_path;
            try
            {
                await loader.RunAsync(new DiskDataProvider());
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                context.TCP.SendData(new Response { replyCode = "-1", replyText = e.Message }, context.PacketId);
                return;
            }
            context.TCP.SendData(SceneCapsule.FromLoadedScene(jscene), context.PacketId);
        }
    }
}

namespace Garlarel.Capsules
{
    using System.Linq;

    /// <summary>
    /// The answer to a loaded scene: its name and how many objects, lights and rooms it built.
    /// </summary>
    public class SceneCapsule : Response
    {
        public string scene;
        public int objects;
        public int lights;
        public int rooms;

        public static SceneCapsule FromLoadedScene(string jscene) => new SceneCapsule
        {
            replyCode = "0",
            replyText = "Scene loaded",
            scene = Path.GetFileNameWithoutExtension(jscene),
            objects = LoadedSceneData.Objects.Count,
            lights = LoadedSceneData.Lights.Count,
            rooms = SceneLoader.LoadedBuilding.Floors.Sum(f => f.Rooms.Count(r => !r.Ground.Clockwise))
        };
    }
}
