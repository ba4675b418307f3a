// Part of the XNA 3.1 stand-in (stubs/Xna): vertex and index buffers (they keep their bytes), vertex declarations and elements.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexBuffer : GraphicsResource
    {
        private readonly byte[] bytes;

        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage) : base(graphicsDevice)
        {
            Texture.CheckDevice(graphicsDevice);
            if (sizeInBytes <= 0) throw new ArgumentOutOfRangeException(nameof(sizeInBytes));
            bytes = new byte[sizeInBytes];
            BufferUsage = usage;
        }

        public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int elementCount, BufferUsage usage)
            : this(graphicsDevice, ElementSize(vertexType) * Positive(elementCount), usage) { }

        internal static int ElementSize(Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (!type.IsValueType) throw new ArgumentException("The element type must be a value type.", nameof(type));
            return Marshal.SizeOf(type);
        }

        internal static int Positive(int count)
        {
            if (count <= 0) throw new ArgumentOutOfRangeException("elementCount");
            return count;
        }
        public BufferUsage BufferUsage { get; }

        public void SetData<T>(T[] data) where T : struct => SetData(0, data, 0, data?.Length ?? 0, 0);

        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride) where T : struct
        {
            ThrowIfDisposed();
            DataCopy.CheckRange(data, startIndex, elementCount);
            DataCopy.ToBytes(data, startIndex, elementCount, bytes, offsetInBytes, vertexStride);
        }

        // Reads elementCount values, one every vertexStride bytes (0: packed) starting at offsetInBytes.
        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride) where T : struct
        {
            ThrowIfDisposed();
            DataCopy.CheckRange(data, startIndex, elementCount);
            DataCopy.FromBytes(bytes, offsetInBytes, data, startIndex, elementCount, vertexStride);
        }
    }

    public class IndexBuffer : GraphicsResource
    {
        private readonly byte[] bytes;

        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage, IndexElementSize elementSize) : base(graphicsDevice)
        {
            Texture.CheckDevice(graphicsDevice);
            if (sizeInBytes <= 0) throw new ArgumentOutOfRangeException(nameof(sizeInBytes));
            bytes = new byte[sizeInBytes];
            BufferUsage = usage;
            IndexElementSize = elementSize;
        }

        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, BufferUsage usage)
            : this(graphicsDevice, VertexBuffer.Positive(elementCount) * (SizeFor(indexType) == IndexElementSize.SixteenBits ? 2 : 4), usage, SizeFor(indexType)) { }

        private static IndexElementSize SizeFor(Type indexType)
        {
            if (indexType == typeof(short) || indexType == typeof(ushort)) return IndexElementSize.SixteenBits;
            if (indexType == typeof(int) || indexType == typeof(uint)) return IndexElementSize.ThirtyTwoBits;
            throw new ArgumentException("Indices must be 16-bit or 32-bit integers.", nameof(indexType));
        }
        public BufferUsage BufferUsage { get; }
        public IndexElementSize IndexElementSize { get; }

        public void SetData<T>(T[] data) where T : struct => SetData(0, data, 0, data?.Length ?? 0, SetDataOptions.None);

        /// <summary>
        /// options is ignored in this stub. In XNA, Discard and NoOverwrite change how the buffer's
        /// memory is written.
        /// </summary>
        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, SetDataOptions options) where T : struct
        {
            ThrowIfDisposed();
            DataCopy.CheckRange(data, startIndex, elementCount);
            DataCopy.ToBytes(data, startIndex, elementCount, bytes, offsetInBytes, 0);
        }

        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount) where T : struct
        {
            ThrowIfDisposed();
            DataCopy.CheckRange(data, startIndex, elementCount);
            DataCopy.FromBytes(bytes, offsetInBytes, data, startIndex, elementCount, 0);
        }
    }

    [Serializable]
    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod,
            VertexElementUsage elementUsage, byte usageIndex)
        {
            Stream = stream;
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementMethod = elementMethod;
            VertexElementUsage = elementUsage;
            UsageIndex = usageIndex;
        }

        public short Stream { get; set; }
        public short Offset { get; set; }
        public VertexElementFormat VertexElementFormat { get; set; }
        public VertexElementMethod VertexElementMethod { get; set; }
        public VertexElementUsage VertexElementUsage { get; set; }
        public byte UsageIndex { get; set; }

        internal static int SizeOf(VertexElementFormat format)
        {
            switch (format)
            {
                case VertexElementFormat.Vector2: case VertexElementFormat.Short4: case VertexElementFormat.NormalizedShort4:
                case VertexElementFormat.Rgba64: case VertexElementFormat.HalfVector4: return 8;
                case VertexElementFormat.Vector3: return 12;
                case VertexElementFormat.Vector4: return 16;
                case VertexElementFormat.Unused: return 0;
                default: return 4;
            }
        }
    }

    public class VertexDeclaration : GraphicsResource
    {
        private readonly VertexElement[] elements;

        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) : base(graphicsDevice)
        {
            Texture.CheckDevice(graphicsDevice);
            if (elements == null) throw new ArgumentNullException(nameof(elements));
            if (elements.Length == 0) throw new ArgumentException("A vertex declaration needs at least one element.", nameof(elements));
            this.elements = (VertexElement[])elements.Clone();
        }

        // 3.1 only: the bytes a vertex takes in the stream (end of its furthest element).
        public int GetVertexStrideSize(int stream)
        {
            int size = 0;
            foreach (var e in elements)
                if (e.Stream == stream) size = Math.Max(size, e.Offset + VertexElement.SizeOf(e.VertexElementFormat));
            return size;
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }

        public const int SizeInBytes = 20;

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
        };
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        public VertexPositionColor(Vector3 position, Color color)
        {
            Position = position;
            Color = color;
        }

        public const int SizeInBytes = 16;

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
        };
    }
}
