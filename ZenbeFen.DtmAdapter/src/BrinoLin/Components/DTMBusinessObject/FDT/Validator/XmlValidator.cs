namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Validator
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Schema;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

    /// <summary>
    /// Checks an FDT 1.2 document that a frame hands in against the schemas its root names. FDT 1.2 documents name
    /// their schema as the namespace "x-schema:&lt;file&gt;"; the files lie in the frame's schema path
    /// (IFdtContainer.GetXmlSchemaPath). A schema file that is a W3C XML schema is applied in full; for the others the
    /// document must be well-formed and use the schema's namespace.
    /// </summary>
    internal sealed class XmlValidator
    {
        private const string SchemaPrefix = "x-schema:";

        private readonly string _Document;
        private readonly string _SchemaPath;
        private readonly string[] _Schemas;

        public XmlValidator(string document, string schemaPath, string[] schemas)
        {
            _Document = document;
            _SchemaPath = schemaPath;
            _Schemas = schemas ?? new string[0];
        }

        /// <summary><see cref="BrinoLinException.Success"/>, or an error naming the first fault found.</summary>
        public BrinoLinException Validate()
        {
            XDocument document;
            try
            {
                document = XDocument.Parse(_Document ?? string.Empty);
            }
            catch (XmlException ex)
            {
                return new BrinoLinException(ExceptionClassification.Error, "The document is no well-formed XML: " + ex.Message, ex);
            }

            var namespaces = document.Descendants().Select(element => element.Name.NamespaceName).Distinct().ToList();
            var schemaSet = new XmlSchemaSet();
            foreach (var schema in _Schemas)
            {
                var schemaNamespace = SchemaPrefix + schema;
                if (!namespaces.Any(ns => string.Equals(ns, schemaNamespace, StringComparison.OrdinalIgnoreCase)))
                {
                    return new BrinoLinException(ExceptionClassification.Error, "The document does not use the schema '" + schemaNamespace + "'");
                }

                var file = string.IsNullOrEmpty(_SchemaPath) ? null : Path.Combine(_SchemaPath, schema);
                if (file != null && File.Exists(file))
                {
                    AddW3cSchema(schemaSet, file);
                }
            }

            if (schemaSet.Count == 0)
            {
                return BrinoLinException.Success;
            }

            string error = null;
            document.Validate(schemaSet, (sender, args) =>
            {
                if (args.Severity == XmlSeverityType.Error && error == null)
                {
                    error = args.Message;
                }
            });
            return error == null ? BrinoLinException.Success : new BrinoLinException(ExceptionClassification.Error, error);
        }

        /// <summary>Adds the file when it is a W3C XML schema (FDT 1.2's own XDR schemas are not).</summary>
        private static void AddW3cSchema(XmlSchemaSet schemaSet, string file)
        {
            using (var reader = XmlReader.Create(file))
            {
                reader.MoveToContent();
                if (reader.NamespaceURI != XmlSchema.Namespace)
                {
                    return;
                }

                schemaSet.Add(XmlSchema.Read(reader, null));
            }
        }
    }
}
