using System;

namespace BelreNor
{
    /// <summary>
    /// Exception object thrown if there was an issue encountered when 
    /// generating an artifact (with the generator scripts in dependencies
    /// folder).
    /// </summary>
    public class ArtifactGenerationException : Exception
    {
        /// <summary>
        /// Constructing the exception object.
        /// </summary>
        /// <param name="message">The runner wants you to know.</param>
        public ArtifactGenerationException(string message)
            : base(message)
        {

        }
    }
}
