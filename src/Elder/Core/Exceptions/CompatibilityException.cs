/*
 * Exception for compatibility failures, with the standard message and inner-exception constructors
 * plus one that writes the required and current values into the message.
 */
namespace Elder.Core.Exceptions
{
    using System;
    using System.Runtime.InteropServices;

    [Serializable]
    [ComVisible(true)]
    public class CompatibilityException : Exception
    {
        public CompatibilityException()
        {
        }
		
        public CompatibilityException(string message) : 
                base(message)
        {
        }

        /// <summary>
        /// The parts are joined with no separators: message "Bad", required "2", current "1" give
        /// "BadRequired:2Current:1".
        /// </summary>
        public CompatibilityException(string message, string required, string current) : base($"{message}Required:{required}Current:{current}")
        {
        }

        public CompatibilityException(string message, Exception inner) : 
                base(message, inner)
        {
        }
    }
}
