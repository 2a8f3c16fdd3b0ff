using System.Linq;

namespace BelreNor.Code.Types
{
    /// <summary>
    /// Represents a function prototype declaration (a.k.a function signature as in its definition, not its calling).
    /// </summary>
    public class FunctionPrototype : Function
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public FunctionPrototype()
        {
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="return_type">Return type of the function.</param>
        /// <param name="name">Name of the function.</param>
        public FunctionPrototype(string return_type, string name)
            : base(return_type, name)
        {
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="return_type">Return type of the function.</param>
        /// <param name="name">Name of the function.</param>
        /// <param name="is_externed">Indicates if the function was preluded with the 'extern' keyword.</param>
        public FunctionPrototype(string return_type, string name, bool is_externed)
            : base(return_type, name, is_externed)
        {
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="return_type">Return type of the function.</param>
        /// <param name="name">Name of the function.</param>
        public FunctionPrototype(string return_type, string name, FunctionParameter[] parameters)
            : base(return_type, name, parameters)
        {
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="return_type">Return type of the function.</param>
        /// <param name="name">Name of the function.</param>
        /// <param name="is_externed">Indicates if the function was preluded with the 'extern' keyword.</param>
        public FunctionPrototype(string return_type, string name, FunctionParameter[] parameters, bool is_externed)
            : base(return_type, name, is_externed, parameters)
        {
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="signature">An instance of a function or function prototype to copy from.</param>
        public FunctionPrototype(Function signature)
            : base(signature)
        {
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="signature">An instance of a function or function prototype to copy from.</param>
        /// <param name="is_externed">Indicates if the function was preluded with the 'extern' keyword.</param>
        public FunctionPrototype(Function signature, bool is_externed)
            : base(signature, is_externed)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="prototype">An instance of a function prototype to copy from.</param>
        public FunctionPrototype(FunctionPrototype prototype)
            : base(prototype.ReturnFullType, prototype.Name, prototype.IsExterned, prototype.Parameters)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="prototype">An instance of a function prototype to copy from.</param>
        /// <param name="is_externed">Indicates if the function was preluded with the 'extern' keyword.</param>
        public FunctionPrototype(FunctionPrototype prototype, bool is_externed)
            : base(prototype.ReturnFullType, prototype.Name, is_externed, prototype.Parameters)
        {
        }

        /// <summary>
        /// Builds this class as a return <seealso cref="Function"/> reference.
        /// </summary>
        /// <returns></returns>
        public Function ToFunctionRef()
        {
            // Returns this same instance, not a copy. Edits made through the result change this
            // prototype, and casting it back to FunctionPrototype succeeds.
            return this;
        }

        /// <summary>
        /// Builds this class as a return <seealso cref="FunctionPrototype"/> reference.
        /// </summary>
        /// <returns></returns>
        public FunctionPrototype ToFunctionPrototypeRef()
        {
            // Also returns the same instance. It only gives the expression the FunctionPrototype
            // static type.
            return this;
        }
    }
}
