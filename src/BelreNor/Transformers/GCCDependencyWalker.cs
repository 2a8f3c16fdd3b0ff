using SystemInterface.IO;

namespace BelreNor.Transformers {
    /// <summary>
    /// This class walks the dependency file and tells us whether or not to proceed forward
    /// with the building of the output file (object using the MPLAB GCC). 
    /// </summary>
    public class GCCDependencyWalker : DependencyWalkerBase
    {
        /// <summary>
        /// Adds no behaviour. It uses the base first-line and timestamp rules unchanged.
        /// </summary>
        public GCCDependencyWalker(IFile file) : base(file)
        {
        }
    }
}
