/*
 * Fills the attributed properties of an arguments object from the command line. Parse joins all
 * arguments into one lower-cased, space-separated string and builds the Usage text from every
 * attributed property. For each property it then searches that string for the short or full name
 * and converts the token that follows to the property's type. Last, it stores the raw arguments
 * and calls Validate, so Validate sees both the parsed values and any notifications.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace ZenbeFen.DtmManager.Environment.ArgumentsParser
{
	public class ArgumentsParser
	{
		private readonly string _Args;

		/// <summary>
		/// The object passed in is filled in place; the ref parameter is never reassigned.
		/// </summary>
		public static ArgumentsParser Parse<T>( string[] args, ref T appArguments ) where T : BaseArguments
		{
			var parser = new ArgumentsParser( args );
			parser.ParseUsage( appArguments );
			parser.Parse( appArguments );
			appArguments.RawArguments	= args;
			appArguments.Validate();
			return parser;
		}

		private ArgumentsParser( string[] args )
		{
			// Joining with spaces splits any argument that contains a space into separate tokens,
			// and lower-casing makes name matching case-insensitive, so string values also arrive
			// in lower case.
			_Args = string.Join( " ", args ).ToLower();
		}

		private void Parse<T>( T item ) where T : BaseArguments
		{
			foreach( var propertyWithAttributes in GetAttributedProperties<T>() )
			{
				var prop = propertyWithAttributes.Item1;
				var attr = propertyWithAttributes.Item2;
				var names = GetArgNames( attr );
				var value = FindArgValue( names, prop.PropertyType );
				if( value != null )
				{
					try
					{
						// Enums are parsed ignoring case, and other types go through
						// Convert.ChangeType, so "5" becomes 5 for an int property.
						var destinationValue = prop.PropertyType.IsEnum ? Enum.Parse( prop.PropertyType, value, true ) : Convert.ChangeType( value, prop.PropertyType );
						prop.SetValue( item, destinationValue );
					}
					catch
					{
						// The first failed conversion records a notification and stops, which
						// leaves the remaining properties unparsed.
						item.Notifications.Add($"Invalid argument value: {attr.FullArgName} {value}");
						return;
					}
				}
			}
		}

		private static IEnumerable<string> GetArgNames( ArgumentDetailsAttribute attr )
		{
			var list = new List<string>();

			if( !string.IsNullOrWhiteSpace( attr.ShortArgName ) )
				list.Add( attr.ShortArgName.ToLower() );

			if( !string.IsNullOrWhiteSpace( attr.FullArgName ) )
				list.Add( attr.FullArgName.ToLower() );

			return list;
		}

		private IEnumerable<Tuple<PropertyInfo, ArgumentDetailsAttribute>> GetAttributedProperties<T>()
		{
			// Public instance properties include inherited ones, so ShowHelp from the base class
			// is parsed as well.
			var properties = typeof( T ).GetProperties( BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.SetProperty );

			foreach( var prop in properties )
			{
				var attr = prop.GetCustomAttribute<ArgumentDetailsAttribute>();
				if( attr != null )
					yield return new Tuple<PropertyInfo, ArgumentDetailsAttribute>( prop, attr );
			}
		}

		private string FindArgValue( IEnumerable<string> names, Type type )
		{
			foreach( string name in names )
			{
				int startOffset = -1;
				// A name matches at the very start followed by a space, or anywhere after a space,
				// where an appended space lets a last token match; for a bool, the whole string
				// may also be just the name. For "-p 5", the name "-p" gives startOffset 3.
				if( _Args.StartsWith( name + " " ) )
					startOffset = name.Length + 1;
				else if( ( _Args + " " ).Contains( " " + name + " " ) )
					startOffset = ( _Args + " " ).IndexOf( " " + name + " ", StringComparison.Ordinal ) + name.Length + 2;
				else if( string.Compare( _Args, name, StringComparison.OrdinalIgnoreCase) == 0 && type == typeof( bool ) )
					return true.ToString();

				if( startOffset != -1 )
				{
					// An offset past the end means the name was the last token: a bool still
					// becomes true, but a non-bool gets no value and the next name is tried. For
					// "x -v", "-v" gives offset 5 against length 4.
					if( startOffset < _Args.Length || _Args.EndsWith( name ) )
					{
						if( type == typeof( bool ) )
							return true.ToString();
						if( startOffset < _Args.Length )
						{
							// Only one token is taken, up to the next space or the end of the
							// string.
							var endOffset = _Args.IndexOf( " ", startOffset, StringComparison.Ordinal );
							if( endOffset == -1 )
								endOffset = _Args.Length;
							return _Args.Substring( startOffset, endOffset - startOffset );
						}
					}
				}
			}
			return null;
		}


		private void ParseUsage<T>( T item ) where T : BaseArguments
		{
			var builder = new StringBuilder();

			foreach( var propertyWithAttributes in GetAttributedProperties<T>() )
			{
				var attr = propertyWithAttributes.Item2;
				// One line per property, such as "-? (-Help) Display help"; the names keep their
				// original case here.
				builder.AppendLine( $"{attr.ShortArgName} ({attr.FullArgName}) {attr.ArgDescription}" );
			}

			item.Usage = builder.ToString();
		}
	}
}
