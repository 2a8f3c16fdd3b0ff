/*
 * Turns parsed C entities into declaration text: function prototypes padded into aligned columns,
 * plain variable declarations, and unsized arrays rewritten as pointers. Source rendering is
 * passed to the static CFileParser, which must be assigned before RenderLogicalSource is called.
 */
using System;
using System.Collections.Generic;
using BelreNor.Code.Types;
using BelreNor.Parsers;

namespace BelreNor.Code
{
	public class CodeRenderer : ICodeRenderer
	{
		public static CFileParser CFileParser { get; set; }

		public string CreateFunctionDeclaration(Function function, bool print_extern = false)
		{
			if(function == null)
				throw new ArgumentNullException("function");

			// A function with no parameters renders as "void". Otherwise each parameter is
			// appended with ", " and the trailing separator is trimmed, e.g. "int a, char b, "
			// becomes "int a, char b".
			string arg_decl = function.Parameters.Length == 0 ? "void" : "";
			foreach(FunctionParameter fp in function.Parameters)
				arg_decl += fp.ToString() + ", ";

			arg_decl = arg_decl.Trim(new char[]{',', ' '});
			string return_type = print_extern && function.IsExterned ? "extern " + function.ReturnFullType : function.ReturnFullType;
            // Left-aligns the return type in 15 columns and the name in 30, so that successive
            // prototypes line up.
            return string.Format("{0,-15} {1,-30} ({2})", return_type, function.Name, arg_decl);
		}

		public string CreateVariableDeclaration(Variable variable)
		{
			if(variable == null)
				throw new ArgumentNullException("variable");

            return string.Format("{0,-15} {1}", variable.Type, variable.Name);
		}

        public void TransposeEmptyArrayVariables(List<Variable> list)
        {
        	if(list == null)
        		throw new ArgumentNullException("list");

        	for(int i = 0; i < list.Count; i++)
        	{
        		Variable v = list[i];
        		// Only arrays declared with length zero are changed. They are replaced in place by
        		// a pointer of the same name, e.g. an "int" array buf becomes "int*" buf.
        		if(v.isArray && v.ArrayLength == 0)
        			list[i] = new Variable(v.Type + "*", v.Name);
        	}
        }

        public string RenderLogicalSource(string contents, IEnumerable<CEntityBase> entities_to_blank)
        {
			return CFileParser.BlankEntitiesFromSourceCode(entities_to_blank, contents);
        }
	}
}
