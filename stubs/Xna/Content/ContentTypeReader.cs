// Part of the XNA 3.1 stand-in (stubs/Xna): ContentTypeReader and ContentTypeReader<T>, the readers ContentManager runs.
using System;

namespace Microsoft.Xna.Framework.Content
{
    public abstract class ContentTypeReader
    {
        protected ContentTypeReader(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; }

        protected internal abstract object Read(ContentReader input, object existingInstance);
    }

    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        protected ContentTypeReader() : base(typeof(T)) { }

        protected internal override object Read(ContentReader input, object existingInstance) =>
            Read(input, existingInstance == null ? default(T) : (T)existingInstance);

        protected internal abstract T Read(ContentReader input, T existingInstance);
    }
}
