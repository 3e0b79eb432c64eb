/*
 * Parses a binary mesh stream into a list of CeramicMultiMesh objects. After a signature check,
 * the stream is read as a run of blocks. Each block has a magic marker, a four-int header
 * (attribute, element size, element format, data size) and a payload. A Vertices block opens a new
 * mesh, and the Normals, Tangents and TexCoords blocks after it are applied to that latest mesh,
 * so block order in the file decides which mesh gets which data. Binormal, material index and
 * object ID payloads are skipped, and tangents are recomputed rather than read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Garlarel.Exceptions;
using Garlarel.Utils;
using UnityEngine;

namespace Garlarel.SceneManagement.Loading
{
    public class CeramicMeshLoader : AbstractBufferedResourceLoader<List<CeramicMultiMesh>>
    {
        /// <summary>
        /// Expected file signature, checked once before the first block.
        /// </summary>
        public string Signature;
        /// <summary>
        /// Marker bytes that must precede every block header; a mismatch aborts the load.
        /// </summary>
        public byte[] Magic;

        public override List<CeramicMultiMesh> Load(Stream file)
        {
            var result = new List<CeramicMultiMesh>();
            // Mesh that later attribute blocks attach to. It stays null until the first Vertices
            // block, so a Normals, Tangents or TexCoords block placed before any Vertices block is
            // handed a null mesh.
            CeramicMultiMesh currentMesh = null;
            try
            {
                using (var bufferedStream = new BufferedStream(file, BufferSize))
                using (var reader = new BinaryReader(bufferedStream))
                {
                    if (!reader.CheckSignature(Signature))
                        throw new CeramicMeshLoadingException("Wrong file type. Signature not found.");
                    // Counts Vertices blocks so each new mesh gets its order as MaterialIndex: the
                    // first mesh gets 0, the second 1, and so on.
                    var materialCounter = 0;

                    // The loop runs until the position lands exactly on the stream length. A
                    // stream that ends partway through a header makes the BinaryReader reads
                    // throw, and that exception is wrapped below.
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        if (!reader.CheckMagic(Magic))
                            throw new CeramicMeshLoadingException(
                                $"Magic not exist! Position: {reader.BaseStream.Position - Magic.Length}.");
                        var attribute = reader.ReadInt32();
                        var elementSize = reader.ReadInt32();
                        var elementFormat = reader.ReadInt32();
                        if (elementFormat != 1 && elementFormat != 2)
                            throw new CeramicMeshLoadingException(
                                "Unsupported data format. Only 32-bit float and 32-bit integer supported supported.");
                        var dataSize = reader.ReadInt32();
                        // A zero element size would divide by zero on the next step, so such a
                        // block is only logged. No payload bytes are skipped, so the next magic
                        // check starts right after this block's header.
                        if (elementSize == 0)
                        {
                            Debug.LogWarning($"Found zero-sized attribute: {(MeshAttributes) attribute}.");
                            continue;
                        }

                        // This is integer division: a dataSize of 120 with an elementSize of 12
                        // gives 40 elements. Bytes beyond whole elements are not counted in the
                        // seeks below.
                        var elementCount = dataSize / elementSize;
                        switch ((MeshAttributes) attribute)
                        {
                            case MeshAttributes.Vertices:
                                currentMesh = new CeramicMultiMesh(mName: "Mesh") {MaterialIndex = materialCounter};
                                materialCounter++;
                                result.Add(currentMesh);
                                BuildVerticesAndTriangles(currentMesh, reader, elementCount, elementSize);
                                break;

                            case MeshAttributes.Normals:
                                BuildNormals(currentMesh, reader, elementCount, elementSize);
                                break;

                            case MeshAttributes.Tangents:
                                BuildTangents(currentMesh, reader, elementCount, elementSize);
                                break;

                            case MeshAttributes.Binormals:
                                BuildBinormals(reader, elementCount, elementSize);
                                break;

                            case MeshAttributes.TexCoords:
                                BuildUVs(currentMesh, reader, elementCount, elementSize);
                                break;

                            case MeshAttributes.MatIndices:
                                BuildMaterials(reader, elementCount, elementSize);
                                break;

                            case MeshAttributes.ObjectIDs:
                                BuildObjectIds(reader, elementCount, elementSize);
                                break;

                            default:
                                // An unrecognised attribute ends the load instead of skipping its
                                // payload.
                                throw new CeramicMeshLoadingException($"Unknown attribute type: {attribute}.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the loader's own exceptions, is rethrown with the
                // original as the inner exception. Callers therefore see a single exception type
                // and no partial result.
                throw new CeramicMeshLoadingException("Inner exception.", innerException: ex);
            }

            return result;
        }

        private void BuildVerticesAndTriangles(CeramicMultiMesh multiMesh, BinaryReader reader, int elementCount,
            int elementSize)
        {
            // Each position must be exactly 12 bytes, three 4-byte floats; normals, tangents,
            // binormals and UVs are held to the same size.
            if (elementSize != 3 * sizeof(float))
                throw new CeramicMeshLoadingException(
                    $"Unsupported vertex format: {elementSize}. Use (x, y, z) of {sizeof(float)}-byte float. Position: {reader.BaseStream.Position}.");
            multiMesh.ReadVerticesAndTriangles(reader, elementCount);
        }

        private void BuildNormals(CeramicMultiMesh multiMesh, BinaryReader reader, int elementCount, int elementSize)
        {
            if (elementSize != 3 * sizeof(float))
                throw new CeramicMeshLoadingException(
                    $"Unsupported normal format: {elementSize}. Use (x, y, z) of {sizeof(float)}-byte float. Position: {reader.BaseStream.Position}.");
            multiMesh.ReadNormals(reader, elementCount);
        }

        private void BuildTangents(CeramicMultiMesh multiMesh, BinaryReader reader, int elementCount, int elementSize)
        {
            if (elementSize != 3 * sizeof(float))
                throw new CeramicMeshLoadingException(
                    $"Unsupported tangent format: {elementSize}. Use (x, y, z) of {sizeof(float)}-byte float. Position: {reader.BaseStream.Position}.");
            // The stored tangents are skipped by seeking past elementCount * elementSize bytes,
            // and the mesh computes its own tangents instead.
            reader.BaseStream.Seek(elementCount * elementSize, SeekOrigin.Current);
            multiMesh.CalculateTangents();
        }

        private void BuildBinormals(BinaryReader reader, int elementCount, int elementSize)
        {
            if (elementSize != 3 * sizeof(float))
                throw new CeramicMeshLoadingException(
                    $"Unsupported binormal format: {elementSize}. Use (x, y, z) of {sizeof(float)}-byte float. Position: {reader.BaseStream.Position}.");
            reader.BaseStream.Seek(elementCount * elementSize, SeekOrigin.Current);
        }

        private void BuildUVs(CeramicMultiMesh multiMesh, BinaryReader reader, int elementCount, int elementSize)
        {
            if (elementSize != 3 * sizeof(float))
                throw new CeramicMeshLoadingException(
                    $"Unsupported texture coordinates format: {elementSize}. Use (x, y, _) of {sizeof(float)}-byte float. Position: {reader.BaseStream.Position}.");
            multiMesh.ReadUVs(reader, elementCount);
        }

        /// <summary>
        /// Material indices are not read; the seek keeps the stream aligned on the next block's
        /// magic.
        /// </summary>
        private void BuildMaterials(BinaryReader reader, int elementCount, int elementSize)
        {
            reader.BaseStream.Seek(elementCount * elementSize, SeekOrigin.Current);
        }

        private void BuildObjectIds(BinaryReader reader, int elementCount, int elementSize)
        {
            reader.BaseStream.Seek(elementCount * elementSize, SeekOrigin.Current);
        }
    }
}
