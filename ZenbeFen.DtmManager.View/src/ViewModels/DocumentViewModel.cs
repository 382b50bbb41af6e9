/*
 * Wraps a DocumentObject for display. The constructor stores it and runs Update once, which
 * derives the name, extension, type, source and a localized description from the document's file
 * path and type. Update is private and called only from the constructor, so later changes to the
 * wrapped object do not reach these properties.
 */
using System.IO;
using ZenbeFen.DtmManager.Environment.CommonExtensions;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    internal class DocumentViewModel : BaseViewModel
    {
        public DocumentViewModel(DocumentObject document)
        {
            Document = document;

            Update();
        }

        #region Properties

        private string _Description;
        private DocumentType _DocumentType;
        private string _Extension;
        private string _Name;
        private string _Version;
        private DocumentSource _DocumentSource;

        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }

        public string Version
        {
            get { return _Version; }
            set { SetProperty(ref _Version, value); }
        }

        public string Description
        {
            get { return _Description; }
            set { SetProperty(ref _Description, value); }
        }

        public DocumentType DocumentType
        {
            get { return _DocumentType; }
            set { SetProperty(ref _DocumentType, value); }
        }

        public DocumentSource DocumentSource
        {
            get { return _DocumentSource; }
            set { SetProperty(ref _DocumentSource, value); }
        }

        public string Extension
        {
            get { return _Extension; }
            set { SetProperty(ref _Extension, value); }
        }

        /// <summary>
        /// Set once in the constructor; Update reads only this object.
        /// </summary>
        public DocumentObject Document { get; }

        #endregion

        private void Update()
        {
            // For a path such as docs\manual.pdf, Name becomes "manual.pdf" and Extension ".pdf",
            // which is trimmed to "pdf" just below.
            Name = Path.GetFileName(Document.DocumentFilePath);
            Extension = Path.GetExtension(Document.DocumentFilePath);
            // GetExtension returns an empty string for a path without an extension and null for a
            // null path, so this check guards the TrimStart call.
            if (!string.IsNullOrEmpty(Extension))
                Extension = Extension.TrimStart('.');

            DocumentType = Document.DocumentType.Type;

            DocumentSource = Document.DocumentSource;

            // The extension we can directly construct:
            if (string.IsNullOrEmpty(Extension)) return;

            // Reached only with a non-empty extension, so Description stays null for files without
            // one. For manual.pdf of type PDF, this gives "PDF" plus the localized "Document".
            switch (DocumentType)
            {
                case DocumentType.PNG:
                case DocumentType.BMP:
                case DocumentType.PDF:
                    // Image (PNG, BMP) and PDF types read as, for example, "PDF Document"; all other types
                    // read as, for example, "ZIP File".
                    Description = Extension.ToUpper() + " " + LocalizationHelper.L("Document");
                    break;
                default:
                    Description = Extension.ToUpper() + " " + LocalizationHelper.L("File");
                    break;
            }
        }
    }
}
