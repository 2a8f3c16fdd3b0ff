using System;
using System.Linq;
using System.Text.RegularExpressions;
using BelreNor.Code.Types;

namespace BelreNor.Parsers.Utils
{
	/// <summary>
	/// Meta information about getter functions
	/// </summary>
	public class GetterMeta : PropertiesBase
	{
		/// <summary>
		/// For a getter, the described value is the function's return variable.
		/// </summary>
		public override Variable Variable
		{ get { return Function == null ? null : Function.ReturnVariable; } }

		public GetterMeta(string name, string short_name, bool camel_cased, Function function) 
			: base(name, short_name, camel_cased, function, false)
		{ }

		public GetterMeta(string name, string short_name, bool camel_cased, Function function, bool is_suffixed) 
			: base(name, short_name, camel_cased, function, is_suffixed)
		{ }

		/// <summary>
		/// Rule: a getter takes no parameters and returns something other than void. Anything else
		/// is rejected before any name is looked at.
		/// </summary>
		public static GetterMeta Match(Function function)
		{ 
			// Getters have to have no arguments and should return something.
			if ( !function.AcceptsNoParameters || function.ReturnsVoid)
				return null;

			// Espress suffix getter: &lt;Name&gt_get 
			string name = function.Name;
			string short_name, long_name;

			// if we have a greter than one character ( but, may possibly be void )
			if ( name.EndsWith("_get") && name.Length > 4 )
			{
				// "speed_get" gives "speed" for both names. It is camel cased only when some
				// letter is upper case.
				long_name = short_name = name.Substring( 0, name.Length - 4);
				bool camel_cased = long_name.Any( c => char.IsUpper( c ) );
				return new GetterMeta( long_name, short_name, camel_cased, function, true );
			}

			// Can't be any shorter than 1 character.
			// foobarG-e-t
			else if ( name.EndsWith( "get", StringComparison.OrdinalIgnoreCase )  && char.IsUpper( name[ name.Length - 3 ] ) && name.Length > 3 )
			{
				// "SpeedGet" gives "Speed". The letter before the suffix must be upper case, so a
				// name like "budget" is not taken.
				long_name = short_name = name.Substring( 0, name.Length - 3);
				return new GetterMeta( long_name, short_name, true, function, true );
			} // END: name == &lt;Name&gt;Get

			/*-------------------------------
			| OTHER PATTERNS
			---------------------=-----------*/
			var match = Regex.Match( function.Name, "(.*?)(_get|get)([A-Z])(.*)" );

			// The lazy first group stops at the first "get". "motor_getSpeed" gives long
			// "motor_Speed" and short "Speed", and "getSpeed" gives "Speed" for both.
			if ( match.Success ) // name:   foobar_get_SomeValue
			{				
				// "motorgetSpeed" is rejected, because "get" glued to a prefix is not taken as a
				// getter marker.
				if ( !string.IsNullOrEmpty( match.Groups[ 1 ].Value ) 
					&& match.Groups[ 2 ].Value == "get" ) // avoid foobarg-e-t_SomeValue
					return null;

				// Only "_getSpeed", with nothing before it, keeps the leading underscore, giving
				// the long name "_Speed".
				var underscore_suffixed = string.IsNullOrEmpty( match.Groups[ 1 ].Value ) 
					&& match.Groups[ 2 ].Value == "_get"; // avoid foobar_get_SomeValue

				short_name = match.Groups[ 3 ].Value;

				// contains "(.*)" as well which is sometime will be filled, coud be anything
				if ( match.Groups.Count > 4 )
					short_name += match.Groups[ 4 ].Value;

				// could be anything, including the empty string.
				long_name = match.Groups[ 1 ].Value;

				if ( string.IsNullOrEmpty( short_name ) )
					short_name = long_name;
				else
				{
					if ( underscore_suffixed )
						long_name =  "_" + short_name;
					else
						long_name += ( string.IsNullOrEmpty( long_name ) ) ?  short_name : "_" + short_name;
				}

				return new GetterMeta( long_name, short_name, true, function );

		} // END: Match (*?)(_get|get)([A-Z])(.*)

			// Match foobartrailerget_SomeValue or _get_SomeValue or get_SomeValue
			// or _get_ or get_ or other variants ending with get_ but not getVal
			match = Regex.Match( function.Name, "(.*?)(_get_|get_)(.*)" );
			// Catches names where "get" is followed by '_' rather than an upper-case letter.
			// "motor_get_speed" gives long "motor_speed" and short "speed", "get_Speed" gives
			// "Speed", and "motor_get_" gives long "motor".
			if ( match.Success )
			{
				short_name = match.Groups[ 3 ].Value;
				long_name  = match.Groups[ 1 ].Value;

				if ( string.IsNullOrEmpty( long_name ) ) 
				{ // perhaps the bare-bones getter 'get_' or '_get_'.
					// A bare "get_" or "_get_" has no name at all, so it is rejected.
					if ( string.IsNullOrEmpty( short_name ) )
						return null;
					long_name = short_name;
				}
				else long_name += ( string.IsNullOrEmpty( short_name ) ) ? "" : "_" + short_name;

				return new GetterMeta( long_name, short_name, false, function );
				
			}

			return null;

		} // END: Match()


	}
}
