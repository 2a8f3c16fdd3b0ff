using System;
using System.Collections.Generic;
using System.Linq;

namespace BelreNor.Code.Types
{
    /// <summary>
    /// Represents a C function.
    /// </summary>
    public class Function : CEntityBase
    {
        /// <summary>
        /// ReturnVariable is only assigned by the constructors that take a return type; the
        /// parameterless constructor leaves it null.
        /// </summary>
        public bool ReturnsVoid { get { return this.ReturnVariable.isVoidType; } }
        /// <summary>
        /// Treats a null Parameters array the same as an empty one.
        /// </summary>
        public bool AcceptsNoParameters { get { return this.Parameters == null || this.Parameters.Length == 0; } }

        /// <summary>
        /// Indicates if the function declaration was preluded by the 'extern' keyword.
        /// </summary>
        public bool IsExterned { get; set; }

        /// <summary>
        /// Textual representation of the function's return type.
        /// </summary>
        public string ReturnType { get { return this.ReturnVariable.Type; } }

        /// <summary>
        /// Parameters that this function accepts.
        /// </summary>
        public FunctionParameter[] Parameters { get; set; }

        /// <summary>
        /// Variable represending this funciton as a return variable (ie. the 'name' of the function's return type).
        /// </summary>
        public Variable ReturnVariable { get; set; }


        /// <summary>
        /// Builds an array of parameter types.
        /// </summary>
        public string[] ParamTypes
        {
            get
            {
                List<string> types = new List<string>();
                // Keeps the order of Parameters, and each entry is the parameter type with its
                // qualifiers and pointers.
                foreach ( FunctionParameter param in this.Parameters )
                    types.Add( param.Type );
                return types.ToArray();
            }
        }

        /// <summary>
        /// Builds an array of all return and parameter types.
        /// </summary>
        public string[] Types
        {
            get
            {
                // Parameter types come first and the return type is last, so int f(char* s) gives
                // { "char*", "int" }. The last entry is ReturnType, not ReturnFullType.
                List<string> types = new List<string>();
                foreach (FunctionParameter param in this.Parameters)
                    types.Add(param.Type);
                types.Add( this.ReturnType );
                return types.ToArray();   
            }
        }

        /// <summary>
        /// Builds an array of all parameter variables.
        /// </summary>
        public Variable[] ParamVariables
        {
            get
            {
                List<Variable> types = new List<Variable>();
                foreach (FunctionParameter param in this.Parameters)
                    types.Add(param.Variable);
                return types.ToArray();
            }
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        public Function()
        {
            // Starts with an empty array so the members that iterate Parameters see no entries
            // rather than a null.
            this.Parameters = new FunctionParameter[ 0 ];
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="return_type">Raw return type in text format.</param>
        /// <param name="name">Function name.</param>
        /// <param name="is_externed">Indicates if the function was preluded by the 'extern' keyword.</param>
        public Function(string return_type, string name, bool is_externed)
        {
            this.Name       = name;
            this.IsExterned = is_externed;
            this.Parameters = new FunctionParameter[ 0 ];
            // The return variable takes the function's name, and ReturnType and ReturnFullType are
            // both read from it.
            this.ReturnVariable = new Variable( return_type, name );
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="return_type">Raw return type in text format.</param>
        /// <param name="name">Function name.</param>
        public Function(string return_type, string name)
            : this(return_type, name, false)
        {
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="return_type">Raw return type in text format.</param>
        /// <param name="name">Function name.</param>
        /// <param name="is_externed">Indicates if the function was preluded by the 'extern' keyword.</param>
        /// <param name="parameters">Collection of function parameters accepted by this function.</param>
        public Function(string return_type, string name, bool is_externed, FunctionParameter[] parameters)
            : this( return_type, name, is_externed )
        {
            // Stores the caller's array itself, not a copy, so later changes to that array show up
            // in this function.
            this.Parameters = parameters;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="return_type">Raw return type in text format.</param>
        /// <param name="name">Function name.</param>
        /// <param name="parameters">Collection of function parameters accepted by this function.</param>
        public Function(string return_type, string name, FunctionParameter[] parameters)
            : this(return_type, name, false, parameters)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="signature">An instance of a function signature to copy from.</param>
        public Function(Function signature)
            : this(signature.ReturnFullType, signature.Name, signature.IsExterned, signature.Parameters)
        {
            // Parameters are shared with the source. The return variable is rebuilt from
            // ReturnFullType, so the source positions of both objects are copied by hand.
            this.SourceCodeIndex    = signature.SourceCodeIndex;
            this.SourceCodeEndIndex = signature.SourceCodeEndIndex;
            this.ReturnVariable.SourceCodeIndex    = signature.ReturnVariable.SourceCodeIndex;
            this.ReturnVariable.SourceCodeEndIndex = signature.ReturnVariable.SourceCodeEndIndex;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="signature">An instance of a function signature to copy from.</param>
        /// <param name="is_externed">Indicates if the function was preluded by the 'extern' keyword.</param>
        public Function(Function signature, bool is_externed)
            : this(signature.ReturnFullType, signature.Name, is_externed, signature.Parameters)
        {
        }

        /// <summary>
        /// Textual return type of the function including all qualifiers and pointers.
        /// </summary>
        public string ReturnFullType { get { return this.ReturnVariable.TypeWithQualifiersAndPointers; } }

        /// <summary>
        /// Tests if the function's return type is a given type.
        /// </summary>
        /// <param name="type">Type to test.</param>
        /// <returns></returns>
        public bool ReturnerHasType(string type)
        {
            // Compares the plain Type of the return variable, while AnyParamHasType compares
            // parameter types that include qualifiers and pointers.
            return this.ReturnVariable.Type == type;
        }

        /// <summary>
        /// Tests if any parameter has the given type.
        /// </summary>
        /// <param name="type">Type to test.</param>
        /// <returns></returns>
        public bool AnyParamHasType(string type)
        {
            // An exact, case-sensitive string match against each full parameter type.
            return this.ParamTypes.Contains(type);
        }

        /// <summary>
        /// Tests if any part of the function signature (ie. return type + all parameter types) uses a given type.
        /// </summary>
        /// <param name="type">Type to test.</param>
        /// <returns></returns>
        public bool UsesType(string type)
        {
            return this.ReturnerHasType(type) || this.AnyParamHasType(type);
        }

        /// <summary>
        /// Tests if two objects are equal.
        /// </summary>
        /// <param name="obj">Other object.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Equal means the same full return type, the same name and pairwise equal parameters;
            // IsExterned and source positions are ignored.
            Function other = obj as Function;
            if (other == null)
                return false;

            // Check return type and function name.
            if (this.ReturnFullType != other.ReturnFullType || this.Name != other.Name)
                return false;

            // Check parameter types, handle some corner cases.
            if (this.Parameters == null && other.Parameters == null)
                return true;

            // If only one side is null the two are unequal. Otherwise the lengths must agree
            // before the element-wise comparison.
            if (this.Parameters == null && other.Parameters != null
                    || this.Parameters != null && other.Parameters == null
                    || this.Parameters.Length != other.Parameters.Length)
            {
                return false;
            }

            if (this.Parameters.Length != other.Parameters.Length)
                return false;

            // Order matters, so f(int a, char b) is not equal to f(char b, int a).
            for (int p = 0; p < this.Parameters.Length; p++)
                if (!this.Parameters[p].Equals(other.Parameters[p]))
                    return false;

            return true;
        }

        /// <summary>
        /// Produces a unique hash code for the object.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Parameters are left out of the hash, so overloads that differ only in their
            // parameters share a hash but stay unequal. This is consistent with Equals.
            return HashCode.Combine(this.ReturnFullType, this.Name);
        }

        /// <summary>
        /// Outputs a textual representation of the function object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For example "int add (int a, int b);", and with no parameters "void reset (void);".
            string line = this.ReturnFullType + " " + this.Name + " (";
            if (this.Parameters.Length == 0)
                line += "void";
            else
            {
                foreach (FunctionParameter param in this.Parameters)
                    line += param.ToString() + ", ";
            }

            // Trim off any trailing spaces and existing comma seperators.
            line = line.Trim(new char[] { ',', ' ' });
            line += ");";
            return line;
        }
    }
}
