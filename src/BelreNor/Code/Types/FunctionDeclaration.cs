using System;
using System.Collections.Generic;
using System.Linq;

namespace BelreNor.Code.Types
{
    /// <summary>
    /// Represents a C function declaration that includes the full function body.
    /// </summary>
    public class FunctionDeclaration : FunctionPrototype
    {
        /// <summary>
        /// List of raw body text lines.
        /// </summary>
        public string[] RawBodyLines
        {
            get
            {
                // A null body yields no lines. Splitting uses only Environment.NewLine, so on
                // Windows bare "\n" breaks are kept inside a line, and empty lines are kept.
                if ( this.RawBody != null )
                    return this.RawBody.Split( new string[] { Environment.NewLine }, StringSplitOptions.None );
                // Differs from an empty body, which splits into one empty line.
                return new string[ 0 ];
            }
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="return_type">Return type of the function.</param>
        /// <param name="name">Name of the function.</param>
        public FunctionDeclaration(string return_type, string name)
            : base(return_type, name)
        {
            // With an empty body, RawBodyLines returns a single empty string rather than an empty
            // array.
            this.RawBody = string.Empty;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="return_type">Return type of the function.</param>
        /// <param name="name">Name of the function.</param>
        /// <param name="raw_body">Raw textual definition.</param>
        public FunctionDeclaration( string return_type, string name, string raw_body )
            : base(return_type, name)
        {
            // Stored as given; a null body makes RawBodyLines return an empty array.
            this.RawBody = raw_body;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="return_type">Return type of the function.</param>
        /// <param name="name">Name of the function.</param>
        /// <param name="parameters">Collection of parameters accepted by the function.</param>
        public FunctionDeclaration(string return_type, string name, FunctionParameter[] parameters)
            : base(return_type, name, parameters)
        {
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="return_type">Return type of the function.</param>
        /// <param name="name">Name of the function.</param>
        /// <param name="raw_body">Raw textual definition.</param>
        /// <param name="parameters">Collection of parameters accepted by the function.</param>
        public FunctionDeclaration(string return_type, string name, string raw_body, FunctionParameter[] parameters)
            : base(return_type, name, parameters)
        {
            this.RawBody = raw_body;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="signature">An instance of a function signature to copy from.</param>
        public FunctionDeclaration(Function signature)
            : base(signature)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="signature">An instance of a function signature to copy from.</param>
        /// <param name="raw_body">Raw textual definition.</param>
        public FunctionDeclaration(Function signature, string raw_body)
            : base(signature)
        {
            this.RawBody = raw_body;
        }

        /// <summary>
        /// Tests if two objects are equal.
        /// </summary>
        /// <param name="obj">Other object.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // The signature check in the base class runs first; the body is compared only when
            // that passes.
            bool equal = base.Equals(obj);
            if (!equal)
                return false;

            // An object that is not a FunctionDeclaration compares unequal here even when the base
            // comparison matched.
            FunctionDeclaration other = obj as FunctionDeclaration;
            if (other == null)
                return false;

            // Ordinal string comparison: bodies differing only in spacing or comments are unequal,
            // and two null bodies are equal.
            return this.RawBody == other.RawBody;
        }
    }
}
