/*
 * Attribute marking a property as a command-line argument; its name holds a short and a full form
 * separated by a pipe, as in "-?|-Help".
 */
using System;
using System.Linq;

namespace ZenbeFen.DtmManager.Environment.ArgumentsParser
{
	[AttributeUsage( AttributeTargets.Property)]
	public class ArgumentDetailsAttribute:Attribute
	{
		public string ArgDescription{ get; }
		public string ArgName{ get; }

		/// <summary>
		/// With no pipe in the name, the short and full names are both the whole name.
		/// </summary>
		public string ShortArgName => ArgName.Split( '|' ).FirstOrDefault();
		public string FullArgName => ArgName.Split( '|' ).LastOrDefault();

		public ArgumentDetailsAttribute( string argName, string argDescription )
		{
			ArgName			= argName;
			ArgDescription	= argDescription;
		}
	}
}
