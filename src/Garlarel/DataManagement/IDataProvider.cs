/*
 * Where the storage reads scene files and resources from: the local disk or an HTTP server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Garlarel.SceneManagement.Loading;
using UnityEngine;

namespace Garlarel.DataManagement
{
    public interface IDataProvider
    {
        Task<bool> ExistsAsync(string path);
        Task<long> GetSizeAsync(string path);
        Task<Stream> GetStreamAsync(string path);
    }

    /// <summary>
    /// What the storage has loaded, by the names the scene uses.
    /// </summary>
    public interface IResourceStorage
    {
        IReadOnlyDictionary<string, List<Garlarel.Contour>> Contours { get; }
        IReadOnlyDictionary<string, Texture> Textures { get; }
        IReadOnlyDictionary<string, Material> Materials { get; }
        IReadOnlyDictionary<string, List<CeramicMultiMesh>> Meshes { get; }
    }

    /// <summary>
    /// A request that failed or answered with an error status.
    /// </summary>
    public class NetworkException : Exception
    {
        public NetworkException(string message) : base(message)
        {
        }
    }
}
