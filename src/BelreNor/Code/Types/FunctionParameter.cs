using System;

namespace BelreNor.Code.Types
{
    /// <summary>
    /// Represents a function parameter.
    /// </summary>
    public class FunctionParameter : CEntityBase
    {
        /// <summary>
        /// Reference to the internal <seealso cref="Variable"/> object instance.
        /// </summary>
        new public string Name { get { return this.Variable.Name; } }

        /// <summary>
        /// Textual parameter type of the parameter.
        /// </summary>
        public string Type { get { return this.Variable.TypeWithQualifiersAndPointers; } }

        /// <summary>
        /// Backing data store for this <seealso cref="FunctionParameter"/> class.
        /// </summary>
        public Variable Variable { get; set; }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="type">Parameter type.</param>
        /// <param name="name">Parameter name.</param>
        public FunctionParameter( string type, string name )
        {
            // Name and Type are both read from this variable. The base Name hidden by the new
            // property is never assigned here.
            this.Variable    = new Variable( type, name );
        }

        /// <summary>
        /// Keeps the given instance, so later changes to that variable change this parameter's name
        /// and type.
        /// </summary>
        public FunctionParameter( Variable variable )
        {
            this.Variable    = variable;
        }

        /// <summary>
        /// Tests if the two objects are equal.
        /// </summary>
        /// <param name="obj">Other object.</param>
        /// <returns></returns>
        public override bool Equals( object obj )
        {
            FunctionParameter reference = obj as FunctionParameter;
            if (reference == null)
                return false;
            // Type includes qualifiers and pointers, so a const parameter differs from a plain one
            // with the same name.
            return this.Name == reference.Name && this.Type == reference.Type;
        }

        /// <summary>
        /// Creates a unique hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Uses the same two values that Equals compares, so equal parameters always hash
            // alike.
            return HashCode.Combine(this.Name, this.Type);
        }

        /// <summary>
        /// Creates a textual representation of the object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For example "char* name".
            return this.Type + " " + Name;
        }
    }
}
