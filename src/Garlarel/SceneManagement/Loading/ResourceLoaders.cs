/*
 * Loaders of the resource files a scene names. A contour file holds an int count of contours,
 * then for each an int type, an int point count and the points as (x, y, u, v) floats, all
 * little-endian. A mesh file is read by CeramicMeshLoader into CeramicMultiMesh parts, each split
 * into Unity meshes of at most MaxVertices vertices; its positions are three floats in the scene's
 * Z-up right-handed axes, every three making one triangle. Textures are PNG or JPEG images.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garlarel.Exceptions;
using Garlarel.SceneManagement.DTOs;
using Garlarel.Scripts.Utils;
using UnityEngine;

namespace Garlarel.SceneManagement.Loading
{
    public abstract class AbstractBufferedResourceLoader<T> : MonoBehaviour
    {
        /// <summary>
        /// Size in bytes of the buffer wrapped around each file that is read.
        /// </summary>
        public int BufferSize = 81920;

        public abstract T Load(Stream file);
    }

    public enum MeshAttributes
    {
        Vertices = 1,
        Normals = 2,
        Tangents = 3,
        Binormals = 4,
        TexCoords = 5,
        MatIndices = 6,
        ObjectIDs = 7
    }

    public class CeramicMultiMesh
    {
        /// <summary>
        /// Integer division keeps this at 65535, a multiple of three, so a part never splits a
        /// triangle.
        /// </summary>
        public const int MaxVertices = 65535 / 3 * 3;

        public string Name;
        public int MaterialIndex;
        public List<Mesh> Meshes = new List<Mesh>();

        public CeramicMultiMesh(string mName)
        {
            Name = mName;
        }

        /// <summary>
        /// Each vector is three little-endian floats, converted from the scene's Z-up right-handed
        /// axes to Y-up left-handed ones.
        /// </summary>
        private List<Vector3> ReadVectors(BinaryReader reader, int count)
        {
            var result = new List<Vector3>(count);
            for (int i = 0; i < count; i++)
                result.Add(new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle())
                    .Convert(CoordinateSystemOrientation.ZUpRightHanded, CoordinateSystemOrientation.YUpLeftHanded));
            return result;
        }

        /// <summary>
        /// The axis swap mirrors the mesh, so each triangle's last two corners are swapped to keep
        /// its front face.
        /// </summary>
        public void ReadVerticesAndTriangles(BinaryReader reader, int count)
        {
            var vertices = ReadVectors(reader, count);
            // Splits the vertices into parts of at most MaxVertices. For example, 70000 vertices
            // give a part of 65535 and one of 4465, and each part's triangle indices start at
            // zero.
            for (int start = 0; start < vertices.Count; start += MaxVertices)
            {
                var part = vertices.Skip(start).Take(MaxVertices).ToArray();
                // One or two trailing vertices stay in the mesh but get no triangle.
                var triangles = new int[part.Length / 3 * 3];
                for (int i = 0; i + 2 < part.Length; i += 3)
                {
                    triangles[i] = i;
                    triangles[i + 1] = i + 2;
                    triangles[i + 2] = i + 1;
                }
                var mesh = new Mesh { name = Name };
                mesh.vertices = part;
                mesh.triangles = triangles;
                Meshes.Add(mesh);
            }
        }

        /// <summary>
        /// Must run after ReadVerticesAndTriangles. The normals are cut into the same slices, using
        /// each mesh's vertex count; with no meshes they are read and dropped.
        /// </summary>
        public void ReadNormals(BinaryReader reader, int count)
        {
            var normals = ReadVectors(reader, count);
            var offset = 0;
            foreach (var mesh in Meshes)
            {
                mesh.normals = normals.Skip(offset).Take(mesh.vertexCount).ToArray();
                offset += mesh.vertexCount;
            }
        }

        public void ReadUVs(BinaryReader reader, int count)
        {
            var uvs = new List<Vector2>(count);
            for (int i = 0; i < count; i++)
            {
                uvs.Add(new Vector2(reader.ReadSingle(), reader.ReadSingle()));
                // Each UV takes three floats in the file, and the third is read only to move past
                // it.
                reader.ReadSingle();
            }
            var offset = 0;
            foreach (var mesh in Meshes)
            {
                mesh.uv = uvs.Skip(offset).Take(mesh.vertexCount).ToArray();
                offset += mesh.vertexCount;
            }
        }

        /// <summary>
        /// Unity builds tangents from each mesh's normals and UVs, so this belongs after
        /// ReadNormals and ReadUVs.
        /// </summary>
        public void CalculateTangents()
        {
            foreach (var mesh in Meshes)
                mesh.RecalculateTangents();
        }
    }

    public class CeramicContourLoader : AbstractBufferedResourceLoader<List<Contour>>
    {
        public override List<Contour> Load(Stream file)
        {
            var result = new List<Contour>();
            // Disposing the reader also closes the buffered stream and the stream passed in, so
            // the caller cannot use that stream afterwards.
            using (var reader = new BinaryReader(new BufferedStream(file, BufferSize)))
            {
                try
                {
                    var count = reader.ReadInt32();
                    if (count < 0)
                        throw new CeramicContourLoadingException($"Wrong contour count: {count}.", 0);
                    for (int c = 0; c < count; c++)
                    {
                        // Any int read here is accepted as the contour type.
                        var contour = new Contour { Type = (ContourType)reader.ReadInt32() };
                        var points = reader.ReadInt32();
                        if (points < 0)
                            throw new CeramicContourLoadingException($"Wrong point count: {points}.", reader.BaseStream.Position - 4);
                        for (int i = 0; i < points; i++)
                        {
                            var position = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                            var uv = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                            contour.Vertices.Add(new PointWithUV(position) { UV = uv });
                        }
                        result.Add(contour);
                    }
                }
                catch (EndOfStreamException e)
                {
                    // A file cut short anywhere is reported with the stream position reached, and
                    // the end-of-stream exception is passed along.
                    throw new CeramicContourLoadingException("Unexpected end of contour file.", e, reader.BaseStream.Position);
                }
            }
            return result;
        }
    }

    public enum TextureType
    {
        Albedo,
        Normal
    }

    public class TextureLoader : MonoBehaviour
    {
        public Texture2D Load(Stream stream, TextureType type)
        {
            // The whole stream is copied to memory because LoadImage takes a byte array.
            var data = new MemoryStream();
            stream.CopyTo(data);
            // LoadImage resizes the texture to the decoded image's own size.
            var texture = new Texture2D(2, 2);
            // LoadImage returns false for data it cannot decode as PNG or JPEG, which becomes an
            // exception naming the texture type and the byte count.
            if (!texture.LoadImage(data.ToArray()))
                throw new TextureLoadingException($"Can't read a {type} image of {data.Length} bytes.");
            return texture;
        }
    }
}
