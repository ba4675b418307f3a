/*
 * Defines an exception type with no members of its own; its three constructors pass the message
 * and inner exception straight to Exception.
 */
using System;

namespace Elder.Core.Exceptions
{
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class PhysicException : Exception
    {
        public PhysicException()
        {
        }
        public PhysicException(string message)
            : base(message)
        {
        }
        public PhysicException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
