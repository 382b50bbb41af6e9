/*
 * Provides string-level rewrites that turn V1 persistence XML into the current layout. The
 * rewrites are a namespace swap, two collection element renames, and reordering so that Data and
 * DataType elements come before Path. Each method returns its input unchanged when nothing
 * matches.
 */
using System;
using System.Text.RegularExpressions;

namespace ZenbeFen.FdiDtm.DatasetManagement.Persistence
{
	internal static class PersistenceMigration
	{
		internal static class V1
		{
			/// <summary>
			/// This is an ordinal replacement of every occurrence of the old namespace.
			/// </summary>
			public static string ChangeXmlNamespace(string xml)
				=> xml.Replace("http://schemas.datacontract.org/2004/07/ZenbeFen.FdiDtm.DatasetManagement", "http://schemas.zenbefen.de/2017/10/idtm-fdi/persistence");

			public static string ChangeXmlElementArrayOfUserSettingPersistence(string xml)
				=> xml.Replace("ArrayOfUserSettingPersistence", "UserSettingPersistenceCollection");

			public static string ChangeXmlElementArrayOfDeviceParameterPersistence(string xml)
				=> xml.Replace("ArrayOfDeviceParameterPersistence", "DeviceParameterPersistenceCollection");

			/// <summary>
			/// A Path element directly followed by a Data element is swapped. For example,
			/// &lt;Path&gt;a&lt;/Path&gt;&lt;Data&gt;b&lt;/Data&gt; becomes
			/// &lt;Data&gt;b&lt;/Data&gt;&lt;Path&gt;a&lt;/Path&gt;. Singleline lets element
			/// content span line breaks, and IgnoreCase also matches differently cased tags.
			/// </summary>
			private static readonly Regex ChangeDataXmlElementOrderRegex = new Regex(
				@"(<Path>.*?</Path>)(<Data>.*?</Data>)",
				RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

			public static string ChangeDataXmlElementOrderOfDeviceParameterPersistence(string xml)
				=> ChangeDataXmlElementOrderRegex.Replace(xml, "$2$1");

			/// <summary>
			/// Works like the Data rewrite but swaps Path with a directly following DataType
			/// element.
			/// </summary>
			private static readonly Regex ChangeDataTypeXmlElementOrderRegex = new Regex(
				@"(<Path>.*?</Path>)(<DataType>.*?</DataType>)",
				RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

			public static string ChangeDataTypeXmlElementOrderOfDeviceParameterPersistence(string xml)
				=> ChangeDataTypeXmlElementOrderRegex.Replace(xml, "$2$1");
		}
	}
}
