/*
 * Serves as the root of a deserialized scene. Materials, tiles, samples, rows and object sets are
 * keyed by string, while objects, surfaces, boxes, lights, areas and painters are arrays,
 * alongside the plan, ground position and environment.
 */
using System.Collections.Generic;

namespace Garlarel.SceneManagement.DTOs
{
    public class CeramicScene
    {
        public Dictionary<string, CeramicMaterial> materials;
        public CeramicObject[] objects;
        public CeramicSurface[] surfaces;
        public CeramicBox[] boxes;
        public CeramicLight[] lights;
        public Dictionary<string, CeramicTile> tiles;
        public CeramicArea[] areas;
        public Dictionary<string, CeramicSample> samples;
        public CeramicPainter[] painters;
        public Dictionary<string, CeramicRow[]> rows;
        public CeramicPlan plan;
        public Dictionary<string, CeramicObjectSet[]> sets;
        public CeramicVector3 ground_position;
        public CeramicEnvironment environment;
    }
}
