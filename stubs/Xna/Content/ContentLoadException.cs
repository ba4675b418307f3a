// Part of the XNA 3.1 stand-in (stubs/Xna): ContentLoadException.
using System;
using System.Runtime.Serialization;

namespace Microsoft.Xna.Framework.Content
{
    [Serializable]
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
        public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
    }
}
