using System;
using System.Linq;
using System.Text.RegularExpressions;
using BelreNor.Code.Types;


namespace BelreNor.Parsers.Utils
{
	/// <summary>
	/// Meta information about setter functions
	/// </summary>
	public class SetterMeta : PropertiesBase
	{
		/// <summary>
		/// For a setter, the described value is the first parameter. If the function has no
		/// parameters, this is null.
		/// </summary>
		public override Variable Variable
		{ get 
			{ return Function == null ? null : ( Function.Parameters.Length > 0 ) ? 
				Function.Parameters[ 0 ].Variable : null; } }

		public SetterMeta(string name, string short_name, bool camel_cased, Function function)
			: base(name, short_name, camel_cased, function)
		{ }

		public SetterMeta(string name, string short_name, bool camel_cased, Function function, bool is_suffixed) 
							: base(name, short_name, camel_cased, function, is_suffixed) { }

		public static SetterMeta Match(Function function)
		{
			// Rule: a setter returns void and takes exactly one parameter that is not void, so
			// "(void)" lists are rejected here.
			if ( !function.ReturnsVoid || function.AcceptsNoParameters
					|| function.Parameters.Length != 1 || function.Parameters[ 0 ].Variable.isVoidType )
				return null;

			// Espress suffix setter: &lt;Name&gt_set 
			string name = function.Name;
			string short_name, long_name;

			// if we have a greter than one character ( but, may possibly be void )
			if ( name.EndsWith("_set") && name.Length > 4 )
			{
				// "speed_set" gives "speed" for both names. It is camel cased only when some
				// letter is upper case.
				long_name = short_name = name.Substring( 0, name.Length - 4);
				bool camel_cased = long_name.Any( c => char.IsUpper( c ) );
				return new SetterMeta( long_name, short_name, camel_cased, function, true );
			}

			// Can't be any shorter than 1 character.
			// foobarS-e-t
			else if ( name.EndsWith( "set", StringComparison.OrdinalIgnoreCase )  && char.IsUpper( name[ name.Length - 3 ] ) && name.Length > 3 )
			{
				// "SpeedSet" gives "Speed". The letter before the suffix must be upper case, so a
				// name like "offset" is not taken.
				long_name = short_name = name.Substring( 0, name.Length - 3);
				return new SetterMeta( long_name, short_name, true, function, true );
			} // END: name == &lt;Name&gt;SET

			/*-------------------------------
			| OTHER PATTERNS
			---------------------=-----------*/
			var match = Regex.Match( function.Name, "(.*?)(_set|set)([A-Z])(.*)" );

			// "motor_setSpeed" gives long "motor_Speed" and short "Speed", and "setSpeed" gives
			// "Speed" for both.
			if ( match.Success ) // name:   foobar_set_SomeValue
			{				
				// "motorsetSpeed" is rejected, because "set" glued to a prefix is not taken as a
				// setter marker.
				if ( !string.IsNullOrEmpty( match.Groups[ 1 ].Value ) 
					&& match.Groups[ 2 ].Value == "set" ) // avoid foobarS-e-t_SomeValue
					return null;

				var underscore_suffixed = string.IsNullOrEmpty( match.Groups[ 1 ].Value ) 
					&& match.Groups[ 2 ].Value == "_set"; // avoid foobar_SET_SomeValue

				short_name = match.Groups[ 3 ].Value;

				// contains "(.*)" as well which is sometime will be filled, coud be anything
				if ( match.Groups.Count > 4 )
					short_name += match.Groups[ 4 ].Value;

				// could be anything, including the empty string.
				long_name = match.Groups[ 1 ].Value;

				// Only "_setSpeed", with nothing before it, keeps the leading underscore, giving
				// "_Speed".
				if ( underscore_suffixed )
					long_name =  "_" + short_name;
				else
					long_name += string.IsNullOrEmpty( long_name ) ?  short_name : "_" + short_name;

				return new SetterMeta( long_name, short_name, true, function );

		} // END: Match (*?)(_set|set)([A-Z])(.*)

			// Match foobartrailerset_SomeValue or _set_SomeValue or set_SomeValue
			// or _set_ or set_ or other variants ending with set_ but not setVal
			match = Regex.Match( function.Name, "(.*?)(_set_|set_)(.*)" );
			// "motor_set_speed" gives long "motor_speed" and short "speed", "set_Speed" gives
			// "Speed", and "motor_set_" gives long "motor".
			if ( match.Success )
			{
				short_name = match.Groups[ 3 ].Value;
				long_name  = match.Groups[ 1 ].Value;

				if ( string.IsNullOrEmpty( long_name ) ) 
				{ // perhaps the bare-bones setter 'set_' or '_set_'.
					// A bare "set_" or "_set_" has no name at all, so it is rejected.
					if ( string.IsNullOrEmpty( short_name ) )
						return null;
					long_name = short_name;
				}
				else long_name += string.IsNullOrEmpty( short_name ) ? "" : "_" + short_name;

				return new SetterMeta( long_name, short_name, false, function );
				
			}

			return null;
		} // public static SetterMeta Match( FunctionPrototype)
	}
}
