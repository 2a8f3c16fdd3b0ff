/*
 * Exception type with an optional message and no added state.
 */
using System;

namespace BelreNor
{
    public class MetaDataException : Exception
    {
        public MetaDataException() : base() { }

        public MetaDataException(string message) : base(message) { }

    }
}
