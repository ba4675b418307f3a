// Part of the XNA 3.1 stand-in (stubs/Xna): Model, its bones, meshes and mesh parts.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class Model
    {
        // bones: parents before children (Root first).
        internal Model(IList<ModelBone> bones, IList<ModelMesh> meshes)
        {
            if (bones == null || bones.Count == 0) throw new ArgumentException("A model needs at least a root bone.", nameof(bones));
            Bones = new ModelBoneCollection(bones);
            Meshes = new ModelMeshCollection(meshes ?? new ModelMesh[0]);
            Root = bones[0];
        }

        public ModelBoneCollection Bones { get; }
        public ModelMeshCollection Meshes { get; }
        public ModelBone Root { get; }

        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            if (destinationBoneTransforms == null) throw new ArgumentNullException(nameof(destinationBoneTransforms));
            if (destinationBoneTransforms.Length < Bones.Count) throw new ArgumentOutOfRangeException(nameof(destinationBoneTransforms));
            for (int i = 0; i < Bones.Count; i++)
            {
                ModelBone bone = Bones[i];
                destinationBoneTransforms[i] = bone.Parent == null
                    ? bone.Transform
                    : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }
    }

    public sealed class ModelBone
    {
        private readonly List<ModelBone> children = new List<ModelBone>();

        internal ModelBone(string name, int index, Matrix transform, ModelBone parent)
        {
            Name = name;
            Index = index;
            Transform = transform;
            Parent = parent;
            parent?.children.Add(this);
            Children = new ModelBoneCollection(children);
        }

        public string Name { get; }
        public int Index { get; }
        public Matrix Transform { get; set; }
        public ModelBone Parent { get; }
        public ModelBoneCollection Children { get; }
    }

    /// <summary>
    /// XNA's ModelMesh also has BoundingSphere, Effects, Tag and a Draw method, none of which this
    /// stub provides, so a mesh here cannot be drawn or bounded through the mesh itself.
    /// </summary>
    public sealed class ModelMesh
    {
        internal ModelMesh(string name, ModelBone parentBone, VertexBuffer vertexBuffer, IndexBuffer indexBuffer, IList<ModelMeshPart> parts)
        {
            Name = name;
            ParentBone = parentBone;
            VertexBuffer = vertexBuffer;
            IndexBuffer = indexBuffer;
            MeshParts = new ModelMeshPartCollection(parts ?? new ModelMeshPart[0]);
        }

        public string Name { get; }
        public ModelBone ParentBone { get; }
        public ModelMeshPartCollection MeshParts { get; }
        public VertexBuffer VertexBuffer { get; }   // 3.1 only
        public IndexBuffer IndexBuffer { get; }     // 3.1 only
    }

    /// <summary>
    /// XNA's ModelMeshPart also carries Effect and VertexDeclaration; this stub has neither and
    /// only stores the offsets and counts it is given.
    /// </summary>
    public sealed class ModelMeshPart
    {
        internal ModelMeshPart(int streamOffset, int baseVertex, int numVertices, int startIndex, int primitiveCount, int vertexStride)
        {
            StreamOffset = streamOffset;
            BaseVertex = baseVertex;
            NumVertices = numVertices;
            StartIndex = startIndex;
            PrimitiveCount = primitiveCount;
            VertexStride = vertexStride;
        }

        public int StreamOffset { get; }   // 3.1 only
        public int BaseVertex { get; }     // 3.1 only
        public int NumVertices { get; }
        public int StartIndex { get; }
        public int PrimitiveCount { get; }
        public int VertexStride { get; }   // 3.1 only
        public object Tag { get; set; }
    }

    public sealed class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> list) : base(list) { }
    }

    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> list) : base(list) { }
    }

    public sealed class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> list) : base(list) { }
    }
}
