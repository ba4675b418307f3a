// Part of the XNA 3.1 stand-in (stubs/Xna): ModelReader, which reads a Model asset in the stand-in's plain format.
//
// Format (little-endian, strings as BinaryWriter writes them):
//   int boneCount; per bone: string name, int parentIndex (-1 for none, parents come first), Matrix transform;
//   int meshCount; per mesh: string name, int parentBoneIndex,
//     int vertexCount, vertexCount x Vector3 positions, int indexCount, indexCount x short indices,
//     int partCount; per part: int baseVertex, int numVertices, int startIndex, int primitiveCount,
//     string tagType (the tag's type, "Namespace.Type" or assembly-qualified; empty = no tag),
//     then the tag as that type's ContentTypeReader reads it (XNA's type table names the reader the same way).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    internal static class ModelReader
    {
        internal static Model Read(ContentReader input)
        {
            var service = input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
            GraphicsDevice device = service?.GraphicsDevice;

            var bones = new List<ModelBone>();
            int boneCount = input.ReadInt32();
            for (int i = 0; i < boneCount; i++)
            {
                string name = input.ReadString();
                int parent = input.ReadInt32();
                Matrix transform = input.ReadMatrix();
                bones.Add(new ModelBone(name, i, transform, parent < 0 ? null : bones[parent]));
            }

            var meshes = new List<ModelMesh>();
            int meshCount = input.ReadInt32();
            for (int i = 0; i < meshCount; i++)
            {
                string name = input.ReadString();
                ModelBone bone = bones[input.ReadInt32()];

                var positions = new Vector3[input.ReadInt32()];
                for (int k = 0; k < positions.Length; k++) positions[k] = input.ReadVector3();
                var indices = new short[input.ReadInt32()];
                for (int k = 0; k < indices.Length; k++) indices[k] = input.ReadInt16();

                VertexBuffer vertexBuffer = null;
                if (positions.Length > 0)
                {
                    vertexBuffer = new VertexBuffer(device, typeof(Vector3), positions.Length, BufferUsage.None);
                    vertexBuffer.SetData(positions);
                }
                IndexBuffer indexBuffer = null;
                if (indices.Length > 0)
                {
                    indexBuffer = new IndexBuffer(device, typeof(short), indices.Length, BufferUsage.None);
                    indexBuffer.SetData(indices);
                }

                var parts = new List<ModelMeshPart>();
                int partCount = input.ReadInt32();
                for (int p = 0; p < partCount; p++)
                {
                    var part = new ModelMeshPart(0, input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), 12);
                    part.Tag = ReadTag(input);
                    parts.Add(part);
                }
                meshes.Add(new ModelMesh(name, bone, vertexBuffer, indexBuffer, parts));
            }
            return new Model(bones, meshes);
        }

        static object ReadTag(ContentReader input)
        {
            string typeName = input.ReadString();
            if (string.IsNullOrEmpty(typeName)) return null;
            string plainName = typeName.Split(',')[0].Trim();
            Type type = Type.GetType(typeName, false)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(plainName, false)).FirstOrDefault(t => t != null);
            ContentTypeReader reader = type == null ? null : ContentManager.FindReader(type);
            if (reader == null)
                throw new ContentLoadException("No ContentTypeReader for the tag type '" + typeName + "' (asset '" + input.AssetName + "').");
            return reader.Read(input, null);
        }
    }
}
