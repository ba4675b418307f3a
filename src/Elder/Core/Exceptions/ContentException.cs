/*
 * Adds no state to Exception: the three constructors only forward an optional message and inner
 * exception, so handlers can catch this type separately.
 */
using System;
using System.Runtime.InteropServices;

namespace Elder.Core.Exceptions
{
    [Serializable]
    [ComVisible(true)]
    public class ContentException : Exception
    {
        public ContentException()
        {
        }

        public ContentException(string message)
            : base(message)
        {
        }

        public ContentException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
