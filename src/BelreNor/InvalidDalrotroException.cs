using System;

namespace BelreNor
{
    /// <summary>
    /// Exception object thrown if halway doesn't pass the validation happening
    /// on the InitializeComponent.
    /// </summary>
    public class InvalidDalrotroException : Exception
    {
        /// <summary>
        /// Constructing the exception object.
        /// </summary>
        /// <param name="msg">The reason the exception is being thrown.</param>
        public InvalidDalrotroException(string msg)
            :base(msg)
        {
        }
    }
}
