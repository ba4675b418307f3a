/*
 * Adds nothing to Exception beyond its own type: each constructor forwards the optional message
 * and inner exception to the base.
 */
using System;
using System.Runtime.InteropServices;

namespace Elder.Core.Exceptions
{
    [Serializable]
    [ComVisible(true)]
    public class RenderException : Exception
    {
        public RenderException()
        {
        }

        public RenderException(string message)
            : base(message)
        {
        }

        public RenderException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
