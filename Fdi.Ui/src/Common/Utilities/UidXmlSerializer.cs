/*
 * Converts UID layout documents between XML strings and UidLayoutInformation objects using
 * XmlSerializer. Deserialize can first run a schema-validation pass whose errors are only traced,
 * and then deserializes. Any failure is traced and turned into a null result.
 */
using Fdi.Ui.DataModel;
using Fdi.Frame;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Fdi.Ui.Common.Utilities
{
	static class UidXmlSerializer
	{
		internal static UidLayoutInformation Deserialize(string xmlData, bool validateUidInput, ITrace trace)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(UidLayoutInformation));
				if (validateUidInput)
				{
					// Validation reads the text separately and never stops deserialization; a
					// schema error is only traced.
					ValidateXmlDataAndTraceErrors(xmlData, trace);
				}

				using (StringReader stringReader = new StringReader(xmlData))
				using (XmlReader xmlReader = XmlReader.Create(stringReader))
				{
					return (UidLayoutInformation)serializer.Deserialize(xmlReader);
				}
			}
			catch (Exception e)
			{
				// Any exception from the steps above ends here, including one from a null xmlData
				// or from malformed XML. The message and the whole document go to Diagnostics
				// trace and, if present, to the ITrace service, and the caller gets null.
				string diagnosticMessage = "Invalid UID document received." + Environment.NewLine + e.Message;
				string supplementaryMessage = "The following UID document was ignored." + Environment.NewLine + xmlData;
				Trace.WriteLine(diagnosticMessage);
				Trace.WriteLine(supplementaryMessage);
				if (trace != null)
				{
					trace.TraceEvent(TraceEventTypes.Error, string.Empty, diagnosticMessage);
					trace.TraceEvent(TraceEventTypes.Error, string.Empty, supplementaryMessage);
				}
				return null;
			}
		}
		private static void ValidateXmlDataAndTraceErrors(string xmlData, ITrace trace)
		{
			using (var stringReader = new StringReader(xmlData))
			{
				var settings = new XmlReaderSettings();
				settings.Schemas = UiEngine.UidSchemaSet;
				// With no ValidationEventHandler set, schema errors throw
				// XmlSchemaValidationException, so the first error ends the read loop and any
				// later errors go unreported.
				settings.ValidationType = ValidationType.Schema;
				using (var reader = XmlReader.Create(stringReader, settings))
				{
					try
					{
						// Reading every node makes the validating reader check the whole document;
						// an XmlException from malformed text is not caught here and reaches the
						// catch in Deserialize.
						while (reader.Read())
						{
						}
					}
					catch (XmlSchemaValidationException e)
					{
						// trace and recover, this is not a critical error
						string message = "Error validating UID document, trying to use nevertheless: " + e.Message;
						Trace.WriteLine(message);
						if (trace != null)
						{
							trace.TraceEvent(TraceEventTypes.Error, string.Empty, message);
						}
					}
				}
			}
		}

		/// <summary>
		/// Serialize the specified uid layout information.
		/// </summary>
		/// <returns>The serialized UID layout information.</returns>
		/// <param name="rootElement">The root element of the UID layout information.</param>
		internal static string Serialize(UidLayoutInformation rootElement)
		{
			// Because StringWriter reports UTF-16, the XML declaration written by the serializer
			// names utf-16.
			using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(UidLayoutInformation));
				serializer.Serialize(writer, rootElement);
				return writer.ToString();
			}
		}
	}
}
