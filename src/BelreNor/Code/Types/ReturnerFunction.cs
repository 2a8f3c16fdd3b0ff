using System;
using System.Linq;

namespace BelreNor.Code.Types
{
    /// <summary>
    /// Represents a "getter"/"returner" type of function prototype declaration that returns a variable.
    /// </summary>
    public class ReturnerFunctionPrototype : FunctionPrototype, IReturnerFunction
    {
        /// <summary>
        /// Companion setter prototype built by generate_returner_function. It returns void, is
        /// named Name + "_Returns" and takes one "value" parameter of ReturnFullType.
        /// </summary>
        public FunctionPrototype ReturnsFunction { get; set; }
        public Variable Variable { get; set; }
        /// <summary>
        /// Shared by every instance and by ReturnerFunctionDeclaration. It must be assigned before
        /// either Create method runs, because both call it without a null check.
        /// </summary>
        static public ICodeRenderer CodeRenderer { get; set; }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="f">An instance of a function prototype to copy from.</param>
        public ReturnerFunctionPrototype( FunctionPrototype f )
            : base( f )
        {
            // The variable and the setter are derived once from the copied Name and
            // ReturnFullType. Changing the name afterwards does not rename them.
            this.GenerateVariable();
            generate_returner_function();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="f">An instance of a function to copy from.</param>
        public ReturnerFunctionPrototype( Function f )
            : base( f )
        {
            this.GenerateVariable();
            generate_returner_function();
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="f">An instance of a function prototype to copy from.</param>
        /// <param name="variable">The function's "returns" <seealso cref="Variable"/> instance.</param>
        public ReturnerFunctionPrototype( FunctionPrototype f, Variable variable )
            : base( f )
        {
            // The supplied variable is kept as given, so its name need not follow the Name +
            // "_var" pattern.
            this.Variable = variable;
            generate_returner_function();
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="return_type">Return type of the function.</param>
        /// <param name="name">Name of the function.</param>
        /// <param name="parameters">Collection of function parameters accepted by this function.</param>
        public ReturnerFunctionPrototype( string return_type, string name, FunctionParameter[] parameters )
            : base( return_type, name, parameters )
        {
            this.GenerateVariable();
            generate_returner_function();
        }

        /// <summary>
        /// Generates a new <seealso cref="Variable"/> object instance for this <seealso cref="ReturnerFunctionPrototype"/> class.
        /// </summary>
        public void GenerateVariable()
        {
            // Example: a function "Speed" returning int gets a backing variable "Speed_var" of
            // type int.
            this.Variable = new Variable( this.ReturnFullType, this.Name + "_var" );
        }

        /// <summary>
        /// Builds the full function declaration (ie. including the body) that makes this function "return" the variable's value.
        /// </summary>
        /// <returns></returns>
        public string CreateDeclaration()
        {
            // The getter body reads the backing variable, e.g. "{ return Speed_var; }".
            return CodeRenderer.CreateFunctionDeclaration( this, false ) + " { return " + this.Variable.Name + "; }";
        }

        /// <summary>
        /// The setter body assigns its "value" parameter to the backing variable, e.g. "{ Speed_var
        /// = value; }". ReturnsFunction must be non-null here.
        /// </summary>
        public string CreateReturnsFunctionDeclaration()
        {
            return CodeRenderer.CreateFunctionDeclaration( this.ReturnsFunction, false ) + " { " + this.Variable.Name + " = value; }";
        }

        /// <summary>
        /// Tests if two objects are equal.
        /// </summary>
        /// <param name="obj">Other object.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            ReturnerFunctionPrototype reference = obj as ReturnerFunctionPrototype;
            if ( reference == null )
                return false;

            // Variable must be non-null here. The hash uses only the base part, and that stays
            // consistent because objects equal here are also base-equal.
            return base.Equals( obj ) && this.Variable.Equals( reference.Variable );
        }

        /// <summary>
        /// Creates a unique hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private void generate_returner_function()
        {
            // The parameter name "value" must match the assignment written by
            // CreateReturnsFunctionDeclaration.
            this.ReturnsFunction = new FunctionPrototype( "void", this.Name + "_Returns", new FunctionParameter[] { new FunctionParameter( this.ReturnFullType, "value" ) } );
        }
    }

    /// <summary>
    /// Represents a "getter" type function declaration.
    /// </summary>
    public class ReturnerFunctionDeclaration : ReturnerFunctionPrototype
    {
        /// <summary>
        /// Hides the inherited property with separate storage. generate_returner_function fills the
        /// base property, not this one.
        /// </summary>
        new public Function ReturnsFunction { get; set; }
        /// <summary>
        /// Forwards to the base storage, so the base and derived views see the same variable
        /// instance.
        /// </summary>
        new public Variable Variable { get { return base.Variable; } set { base.Variable = value; } }
        /// <summary>
        /// Forwards to the same static field, so setting it through either class affects both.
        /// </summary>
        new static public ICodeRenderer CodeRenderer { get { return ReturnerFunctionPrototype.CodeRenderer; } set { ReturnerFunctionPrototype.CodeRenderer = value; } }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="f">An instance of a function declaration to copy from.</param>
        public ReturnerFunctionDeclaration(FunctionDeclaration f)
            : base( f )
        {
            // Replaces the variable the base constructor already generated with a fresh Name +
            // "_var" one.
            this.GenerateVariable();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="f">An instance of a function declaration to copy from.</param>
        /// <param name="raw_lines">Raw text body.</param>
        public ReturnerFunctionDeclaration(FunctionDeclaration f, string raw_lines)
            : base(f)
        {
            // The variable stays the one generated by the base constructor.
            this.RawBody = raw_lines;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="f">An instance of a function declaration to copy from.</param>
        /// <param name="variable">The variable this function returns.</param>
        public ReturnerFunctionDeclaration(FunctionDeclaration f, Variable variable)
            : base( f )
        {
            // The supplied variable replaces the one generated by the base constructor.
            this.Variable = variable;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="f">An instance of a function declaration to copy from.</param>
        /// <param name="variable">The variable this function returns.</param>
        /// <param name="raw_lines">Raw text body.</param>
        public ReturnerFunctionDeclaration(FunctionDeclaration f, Variable variable, string raw_lines)
            : base( f )
        {
            this.RawBody = raw_lines;
            this.Variable = variable;
        }

        /// <summary>
        /// Tests if two objects are equal.
        /// </summary>
        /// <param name="obj">Other object.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Accepts any ReturnerFunctionPrototype, not only declarations. The Variable check
            // repeats the one in the base Equals.
            ReturnerFunctionPrototype reference = obj as ReturnerFunctionPrototype;
            if (reference == null)
                return false;

            return base.Equals( obj ) && this.Variable.Equals( reference.Variable );
        }

        /// <summary>
        /// Returns a unique hash code for the object.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
