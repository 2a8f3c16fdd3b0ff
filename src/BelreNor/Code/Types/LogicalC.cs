using System.Collections.Generic;
using System.Linq;

namespace BelreNor.Code.Types
{
    /// <summary>
    /// Base class for both C-source ad file types which contains the most basic, common descriptive members and methods for both inherited types.
    /// </summary>
    /// <typeparam name="T">Function or FunctionPrototype</typeparam>
    public class LogicalCBase<T> where T : Function
    {
        /// <summary>
        /// List of included header files.
        /// </summary>
        public List<string> IncludedHeaderFiles { get; set; }

        /// <summary>
        /// Collection of typedef'd types.
        /// </summary>
        public List<Typedef> DeclaredTypes { get; set; }

        /// <summary>
        /// Collection of #define'd constants.
        /// </summary>
        public List<MacroConstant> DeclaredConstants { get; set; }

        /// <summary>
        /// Collection of variables declared as 'extern' (ie. data declared outside of this file but made available from this file).
        /// </summary>
        public List<Variable> ExternedVariables { get; set; }

        /// <summary>
        /// Collection of all functions in this file.
        /// </summary>
        public List<Function> AllFunctions { get; set; }

        /// <summary>
        /// Collection of all service-type functions in this file.
        /// </summary>
        public List<T> Services { get; set; }

        /// <summary>
        /// Collection of getter/setter variable pairs.
        /// </summary>
        public List<GetterSetterPair> GetterSetterPairs { get; set; }

        /// <summary>
        /// Collection of getter/setter-type functions in this file.
        /// </summary>
        public List<T> GetterSetterFunctions { get; set; }

        /// <summary>
        /// Collection of "getter" type functions in this file.
        /// </summary>
        public List<ReturnerFunctionPrototype> ReturningFunctions { get; set; }

        /// <summary>
        /// Copy of the raw source code passed to this class during any constructor.
        /// </summary>
        public string RawSourceCode { get; set; }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public LogicalCBase()
        {
            // Every list starts empty, never null, so callers and the copy constructor can add to
            // them without checks.
            this.IncludedHeaderFiles = new List<string>();
            this.DeclaredConstants = new List<MacroConstant>();
            this.DeclaredTypes = new List<Typedef>();
            this.ExternedVariables = new List<Variable>();
            this.AllFunctions = new List<Function>();
            this.Services = new List<T>();
            this.GetterSetterPairs = new List<GetterSetterPair>();
            this.GetterSetterFunctions = new List<T>();
            this.ReturningFunctions = new List<ReturnerFunctionPrototype>();
            this.RawSourceCode = string.Empty;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="reference"></param>
        public LogicalCBase(LogicalCBase<T> reference)
            : this()
        {
            // The lists themselves are new, but their elements are the same objects as in
            // reference. Changing a Function here also changes it there.
            this.IncludedHeaderFiles.AddRange(reference.IncludedHeaderFiles);
            this.DeclaredConstants.AddRange(reference.DeclaredConstants);
            this.DeclaredTypes.AddRange(reference.DeclaredTypes);
            this.ExternedVariables.AddRange(reference.ExternedVariables);
            this.AllFunctions.AddRange(reference.AllFunctions);
            this.Services.AddRange(reference.Services);
            this.GetterSetterPairs.AddRange(reference.GetterSetterPairs);
            this.GetterSetterFunctions.AddRange(reference.GetterSetterFunctions);
            this.ReturningFunctions.AddRange(reference.ReturningFunctions);
            this.RawSourceCode = string.Copy(reference.RawSourceCode);
        }

        /// <summary>
        /// Creates a quick copy of this class instance.
        /// </summary>
        /// <returns></returns>
        public LogicalCBase<T> ShallowCopy()
        {
            // Always builds a LogicalCBase<T>. LogicalCHeader has no ShallowCopy of its own, so
            // copying a header this way yields a base object without ContainsExternCBlocks.
            return new LogicalCBase<T>(this);
        }
    }

    /// <summary>
    /// Represents the logical data structure of a C-based file.
    /// </summary>
    public class LogicalCSource : LogicalCBase<FunctionDeclaration>
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public LogicalCSource()
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="reference"></param>
        public LogicalCSource(LogicalCSource reference)
            : base(reference)
        {
        }

        /// <summary>
        /// Creates a quick copy of this class instance.
        /// </summary>
        /// <returns></returns>
        new public LogicalCSource ShallowCopy()
        {
            // Hides the base method rather than overriding it. A call through a
            // LogicalCBase<FunctionDeclaration> reference runs the base version and returns the
            // base type.
            return new LogicalCSource(this);
        }
    }

    /// <summary>
    /// Represents the logical data structure of a C-based header file.
    /// </summary>
    public class LogicalCHeader : LogicalCBase<FunctionPrototype>
    {
        /// <summary>
        /// Indicates if there are "extern "C" {}" blocks in this header file.
        /// </summary>
        public bool ContainsExternCBlocks { get; set; }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public LogicalCHeader()
            : base()
        {
            this.ContainsExternCBlocks = false;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="reference"></param>
        public LogicalCHeader(LogicalCHeader reference)
            : base(reference)
        {
            // The base copy constructor doesn't know about this flag, so it is copied here.
            this.ContainsExternCBlocks = reference.ContainsExternCBlocks;
        }
    }
}
