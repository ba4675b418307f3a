/*
 * Defines an exception type for scene errors that can be created empty, with a message, or with a
 * message plus an inner exception it wraps.
 */
using System;
using System.Runtime.InteropServices;

namespace Elder.Core.Exceptions
{
    [Serializable]
    [ComVisible(true)]
    public class SceneException : Exception
    {
        public SceneException()
        {
        }

        public SceneException(string message)
            : base(message)
        {
        }

        public SceneException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
