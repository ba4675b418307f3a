/*
 * An Exception subclass with no members of its own; its constructors only pass the message and
 * inner exception to the base class.
 */
using System;
using System.Runtime.InteropServices;

namespace Elder.Core.Exceptions
{
    [Serializable]
    [ComVisible(true)]
    public class InputException : Exception
    {
        public InputException()
        {
        }

        public InputException(string message)
            : base(message)
        {
        }

        public InputException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
