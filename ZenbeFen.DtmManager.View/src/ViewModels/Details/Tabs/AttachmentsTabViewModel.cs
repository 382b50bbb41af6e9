/*
 * Lists the documents of the current device type's package and opens one on request. Each
 * navigation empties Items, refills it from Subject.DeviceType.Package.Documents and writes the
 * count to ItemsInfo. The sorted ItemsSource view wraps that same collection. OpenCommand
 * dispatches on the document type's action: executable and Windows-handled documents are started
 * as a process, text documents are read and shown through NotepadHelper, and any other action is
 * only logged. Both opening paths resolve the file path against the device type's deployment
 * location through the catalog locator.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Data;
using System.Windows.Input;
using ZenbeFen.DtmManager.Environment;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.View.ViewModels.Details.Tabs
{
    internal class AttachmentsTabViewModel : DeviceTypeTabViewModel
    {
        /// <summary>
        /// View over Items used for binding; sorting is applied here, so Items itself keeps
        /// insertion order.
        /// </summary>
        private ListCollectionView _ItemsSource;

        private string _ItemsInfo;

        private readonly ICatalogLocator _CatalogLocator;

        public override int OrderHint => 1;

        public ObservableCollection<DocumentViewModel> Items { get; } = new ObservableCollection<DocumentViewModel>();


        public ListCollectionView ItemsSource
        {
            get => _ItemsSource;
            private set
            {
                SetProperty(ref _ItemsSource, value, "ItemsSource");
            }
        }

        public string ItemsInfo
        {
            get => _ItemsInfo;
            set
            {
                SetProperty(ref _ItemsInfo, value, "ItemsInfo");
            }
        }

        public ICommand OpenCommand { get; }

        public AttachmentsTabViewModel(ICatalogLocator catalogLocator, ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            _CatalogLocator = catalogLocator;
            Text = LocalizationHelper.L("Attachments");
            // The view wraps Items rather than copying it, so Clear and Add on Items show up in
            // the view. DocumentsComparer orders it and live sorting is switched on.
            ItemsSource = new ListCollectionView(Items);
            ItemsSource.CustomSort = new DocumentsComparer();
            ItemsSource.IsLiveSorting = true;
            OpenCommand = new Command<DocumentViewModel>(OnOpenCommand)
            {
                IsEnabled = true
            };
        }

        /// <summary>
        /// EXECUTABLE and HANDLED_BY_WINDOWS take the same path. An unrecognised action writes an
        /// error log entry and does nothing else.
        /// </summary>
        private void OnOpenCommand(DocumentViewModel documentViewModel)
        {
            if (documentViewModel.Document.DocumentType.TypeAction == DocumentTypeAction.EXECUTABLE)
            {
                TryExecuteDocument(documentViewModel);
            }
            else if (documentViewModel.Document.DocumentType.TypeAction == DocumentTypeAction.HANDLED_BY_WINDOWS)
            {
                TryExecuteDocument(documentViewModel);
            }
            else if (documentViewModel.Document.DocumentType.TypeAction == DocumentTypeAction.TEXT)
            {
                TryShowDocumentText(documentViewModel);
            }
            else
            {
                base.LoggerFacade.Error($"Unsupported document type action: {documentViewModel.Document.DocumentType.TypeAction}", null);
            }
        }

        private void TryExecuteDocument(DocumentViewModel documentViewModel)
        {
            string documentFileName = GetDocumentFileName(documentViewModel);
            try
            {
                // Failures from starting the process are logged instead of rethrown.
                Process.Start(documentFileName);
            }
            catch (Exception ex)
            {
                base.LoggerFacade.Error(ex.Message, ex);
            }
        }

        private string GetDocumentFileName(DocumentViewModel documentViewModel)
        {
            // Joins the subject's DeploymentLocation with the document's DocumentFilePath via
            // ICatalogLocator; both open paths use this resolved name.
            return _CatalogLocator.ResolveLocation(base.Subject.DeviceType.DeploymentLocation, documentViewModel.Document.DocumentFilePath);
        }

        private void TryShowDocumentText(DocumentViewModel documentViewModel)
        {
            try
            {
                string documentFileName = GetDocumentFileName(documentViewModel);
                // The whole file is read into memory as text. The window title is the file name
                // without extension, for example readme for C:\Docs\readme.txt.
                NotepadHelper.ShowMessage(File.ReadAllText(documentFileName), Path.GetFileNameWithoutExtension(documentFileName));
            }
            catch (Exception ex)
            {
                base.LoggerFacade.Error(ex.Message, ex);
            }
        }

        public override void OnNavigateTo(object arg)
        {
            base.OnNavigateTo(arg);
            // Clearing first keeps documents of a previously shown device type from piling up. The
            // count is formatted last so it matches the freshly loaded list.
            ClearAttachments();
            LoadAttachments();
            FormatItemsInfo();
        }

        private void FormatItemsInfo()
        {
            // Five loaded documents give "[5]".
            ItemsInfo = $"[{Items.Count}]";
        }

        private void LoadAttachments()
        {
            foreach (DocumentObject document in base.Subject.DeviceType.Package.Documents)
            {
                DocumentViewModel documentViewModel = new DocumentViewModel(document);
                Items.Add(documentViewModel);
            }
        }

        private void ClearAttachments()
        {
            Items.Clear();
        }
    }
}
