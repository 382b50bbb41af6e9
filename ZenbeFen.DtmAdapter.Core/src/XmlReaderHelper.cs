/*
 * Helpers that strip fixed x-schema default namespace declarations from XML text and walk an
 * XmlReader to find elements at a given depth and read their mandatory attributes. Failures come
 * back as message strings, with null meaning success, rather than exceptions.
 * SearchForAttributesOfElementList uses SearchForElement to reach the first match, then collects
 * the attribute from it and each following same-named element at that depth.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace ZenbeFen.DtmAdapter.Core
{
	static class XmlReaderHelper
	{
		public const string DTMFunctionsSchema = "x-schema:DTMFunctionsSchema.xml";
		public const string DTMParameterSchema = "x-schema:DTMParameterSchema.xml";
		public const string FDTDataTypesSchema = "x-schema:FDTDataTypesSchema.xml";

		public static string RemoveDTMParameterSchemaNamespace(this string parameterXml)
		{
			// Only default declarations (xmlns=) match, not prefixed ones; for example <P
			// xmlns="x-schema:DTMParameterSchema.xml"> becomes <P >.
			return Regex.Replace(parameterXml, string.Format(@"xmlns\s*=\s*[',\""]{0}[',\""]", DTMParameterSchema), string.Empty);
		}

		public static string RemoveDTMFunctionsSchemaNamespace(this string functionsXml)
		{
			return Regex.Replace(functionsXml, string.Format(@"xmlns\s*=\s*[',\""]{0}[',\""]", DTMFunctionsSchema), string.Empty);
		}

		public static string SearchForElement(XmlReader reader, int depth, string expectedElement)
		{
			bool firstTime = false;
			do
			{
				// The reader is advanced to the target depth only on the first pass; later passes
				// step one node at a time.
				if (!firstTime)
				{
					//Assure you are an the correct depth
					while ((reader.Depth != depth) && !reader.EOF)
					{
						reader.Read();
					}
				}
				firstTime = true;

				if (reader.Name == expectedElement)
				{
					break;
				}

				if (reader.Depth > depth)
				{
					reader.Read();
				}

				// Depth equal to depth - 1 means the reader has left the parent's content, so the
				// search stops and the check below reports not found.
				if ((reader.Name == expectedElement) || (reader.Depth == (depth - 1)))
				{
					break;
				}

				reader.Read();
			}
			while (!reader.EOF);

			string error = null;
			// Success is judged by the current node's name, and the reader stays on that node so
			// callers can read its attributes.
			if (reader.Name != expectedElement)
			{
				error = string.Format("Element '{0}' was not found on depth '{1}'", expectedElement, depth);
			}

			return error;
		}

		public static string SearchForAttributesOfElementList(XmlTextReader reader, int depth, string expectedElement, string expectedAddtibute, out List<string> attributeValues)
		{
			// A new list is always assigned; on error it may already hold the values read before
			// the failure.
			attributeValues = new List<string>();

			var error = SearchForElement(reader, depth, expectedElement);
			if (error != null)
			{
				return error;
			}

			var value = GetMandatoryValue(reader, expectedElement, expectedAddtibute, out error);
			if (error != null)
			{
				return error;
			}

			attributeValues.Add(value);

			do
			{
				reader.Read();
				// Skips descendants and every non-element node, including the parent's end tag,
				// stopping at the next element at the given depth or shallower, or at EOF.
				while (reader.Depth > depth || (reader.NodeType != XmlNodeType.Element && !reader.EOF))
				{
					reader.Read();
				}

				// An element above the given depth, or a same-depth element with another name
				// below, ends the list successfully.
				if (reader.Depth < depth)
				{
					return null;
				}

				if (reader.Name != expectedElement)
				{
					return null;
				}

				value = GetMandatoryValue(reader, expectedElement, expectedAddtibute, out error);
				if (error != null)
				{
					return error;
				}

				attributeValues.Add(value);
			}
			while (true);
		}
		/// <summary>
		/// An attribute present with an empty value counts as found; only a missing attribute
		/// returns null and sets error.
		/// </summary>
		public static string GetMandatoryValue(XmlReader reader, string element, string expectedAttribute, out string error)
		{
			error = null;
			var attribute = reader.GetAttribute(expectedAttribute);
			if (attribute == null)
			{
				error = string.Format("For element '{0}' mandatory attribute '{1}' was not found", element, expectedAttribute);
			}
			return attribute;
		}
	}
}
