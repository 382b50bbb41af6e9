/*
 * Produces a minimal FDT item list document. ToXml writes an FDT root in the item list schema
 * namespace containing an empty DtmItemList, preceded by an ItemError when the given
 * ItemListDocument carries an exception.
 */
namespace ZenbeFen.DtmAdapter.Managers.ParameterManagement
{
  using System;
  using System.IO;
  using System.Text;
  using System.Xml;

  internal sealed class ItemListDocument
  {
    private Exception _Exception;

    public ItemListDocument(Exception exception)
    {
      _Exception = exception;
    }

    /// <summary>
    /// Exposed as object; ToXml only checks it against null.
    /// </summary>
    public object Exception => _Exception;

    public static string ToXml(ItemListDocument itemListDocument)
    {
      var stream = new MemoryStream();
      var xmlWriterSettings = new XmlWriterSettings
      {
        Encoding = new UTF8Encoding(false), // Fdt1.1.1 wants the BOM tag, the framework tool doesn't
        ConformanceLevel = ConformanceLevel.Document
      };

      var xmlWriter = XmlWriter.Create(stream, xmlWriterSettings);
      xmlWriter.WriteStartDocument();
      xmlWriter.WriteStartElement("FDT", "x-schema:DTMItemListSchema.xml");
      xmlWriter.WriteAttributeString("xmlns", "fdt", null, "x-schema:FDTDataTypesSchema.xml");
      // The exception's content is not written; any exception yields the same fixed invalidValue
      // description.
      if (itemListDocument.Exception != null)
      {
        xmlWriter.WriteStartElement("ItemError");
        xmlWriter.WriteStartElement("ItemErrorDescription");
        xmlWriter.WriteAttributeString("itemErrorDescription", "invalidValue");
        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndElement();
      }

      xmlWriter.WriteStartElement("DtmItemList");
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndDocument();
      xmlWriter.Flush();
      xmlWriter.Close();
      // Decoded as UTF-8, matching the writer's encoding, which emits no byte order mark.
      return Encoding.UTF8.GetString(stream.ToArray());
    }
  }
}
