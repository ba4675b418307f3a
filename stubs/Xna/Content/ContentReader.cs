// Part of the XNA 3.1 stand-in (stubs/Xna): ContentReader, a BinaryReader over an asset's plain bytes.
//
// Stand-in format (no XNA header or type table): an asset file holds exactly the bytes its reader reads.
// Vectors, quaternions and matrices are little-endian floats (X, Y, Z, W; matrix row by row),
// Color is four bytes R, G, B, A. ReadObject<T> reads a 7-bit encoded flag (0 = null, else the value
// follows as ReadRawObject<T> reads it); ReadRawObject<T> reads the value with T's ContentTypeReader,
// or directly for primitives, strings and the math types. ReadExternalReference<T> reads a string,
// the name of another asset relative to this one's folder (empty = null), and loads it.
using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public sealed class ContentReader : BinaryReader
    {
        readonly Action<IDisposable> recordDisposable;

        internal ContentReader(ContentManager manager, Stream input, string assetName, Action<IDisposable> recordDisposable)
            : base(input)
        {
            ContentManager = manager;
            AssetName = assetName;
            this.recordDisposable = recordDisposable;
        }

        public ContentManager ContentManager { get; }

        public string AssetName { get; }

        public Vector2 ReadVector2() => new Vector2(ReadSingle(), ReadSingle());

        public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());

        public Vector4 ReadVector4() => new Vector4(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());

        public Quaternion ReadQuaternion() => new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());

        public Matrix ReadMatrix() => new Matrix(
            ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(),
            ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(),
            ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(),
            ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());

        public Color ReadColor() => new Color(ReadByte(), ReadByte(), ReadByte(), ReadByte());

        public T ReadRawObject<T>() => ReadRawObject(default(T));

        public T ReadRawObject<T>(T existingInstance)
        {
            if (ReadBuiltIn(typeof(T), out object value)) return (T)value;
            ContentTypeReader reader = ContentManager.FindReader(typeof(T));
            if (reader == null)
                throw new ContentLoadException("No ContentTypeReader<" + typeof(T).Name + "> is loaded (asset '" + AssetName + "').");
            object result = reader.Read(this, existingInstance);
            if (result is IDisposable d) recordDisposable?.Invoke(d);
            return (T)result;
        }

        public T ReadExternalReference<T>()
        {
            string name = ReadString();
            if (string.IsNullOrEmpty(name)) return default(T);
            string folder = Path.GetDirectoryName(AssetName.Replace('/', Path.DirectorySeparatorChar)) ?? string.Empty;
            return ContentManager.Load<T>(Path.Combine(folder, name));
        }

        bool ReadBuiltIn(Type t, out object value)
        {
            if (t == typeof(bool)) value = ReadBoolean();
            else if (t == typeof(byte)) value = ReadByte();
            else if (t == typeof(sbyte)) value = ReadSByte();
            else if (t == typeof(short)) value = ReadInt16();
            else if (t == typeof(ushort)) value = ReadUInt16();
            else if (t == typeof(int)) value = ReadInt32();
            else if (t == typeof(uint)) value = ReadUInt32();
            else if (t == typeof(long)) value = ReadInt64();
            else if (t == typeof(ulong)) value = ReadUInt64();
            else if (t == typeof(float)) value = ReadSingle();
            else if (t == typeof(double)) value = ReadDouble();
            else if (t == typeof(decimal)) value = ReadDecimal();
            else if (t == typeof(char)) value = ReadChar();
            else if (t == typeof(string)) value = ReadString();
            else if (t == typeof(Vector2)) value = ReadVector2();
            else if (t == typeof(Vector3)) value = ReadVector3();
            else if (t == typeof(Vector4)) value = ReadVector4();
            else if (t == typeof(Quaternion)) value = ReadQuaternion();
            else if (t == typeof(Matrix)) value = ReadMatrix();
            else if (t == typeof(Color)) value = ReadColor();
            else { value = null; return false; }
            return true;
        }
    }
}
