/*
 * Turns named aggregator events into showing and hiding modal views through the dialog service.
 * SubscribeToEvents maps each event name to a handler. Most handlers pass straight to the generic
 * ShowDialog or CloseDialog helpers, which resolve the view type from the service container and
 * give it to the dialog service together with the event payload. The drag handlers and the
 * locked-package handlers first set up the resolved view's view model and then show it. Closing
 * keeps no reference to the shown view. It resolves the view type again, so a hide reaches the
 * open dialog only if the container returns that same instance.
 */
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.View.Helpers;
using ZenbeFen.DtmManager.View.Interfaces;
using ZenbeFen.DtmManager.View.Views;
using ZenbeFen.DtmManager.View.Views.Details;
using ZenbeFen.DtmManager.View.Views.Import;
using ZenbeFen.DtmManager.View.Views.Options;
using ZenbeFen.DtmManager.View.Views.Options.ExportSession;
using ZenbeFen.DtmManager.View.Views.Options.ImportSession;
using ZenbeFen.Infrastructure.LightInject;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Controllers
{
    /// <summary>
    /// Has no state of its own. The dialog service, aggregator and container it uses all come from
    /// the base controller.
    /// </summary>
    internal class DialogRegionController : BaseDialogRegionController
    {
        #region Properties

        public override int OrderHint => 3;

        #endregion

        /// <summary>
        /// Passes all four services to the base unchanged. Nothing else is stored here.
        /// </summary>
        public DialogRegionController(
            IDialogService dialogService,
            IEventAggregator eventAggregator,
            IServiceContainer serviceContainer,
            IRegionManager regionManager):
            base(dialogService, eventAggregator, serviceContainer, regionManager)
        {
        }

        /// <summary>
        /// Event names must match exactly the strings that publishers pass. Show and close events
        /// come in pairs, and each pair resolves the same view type so that the close handler can
        /// find what the show handler opened.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            EventAggregator.Subscribe("ShowImportLicensesView", OnShowImportLicensesView, true);
            EventAggregator.Subscribe("ShowDroppedLicensesView", OnShowDroppedLicensesView, true);
            EventAggregator.Subscribe("CloseImportLicensesView", OnCloseImportLicensesView, true);
            EventAggregator.Subscribe("ShowImportPackagesView", OnShowImportPackagesView, true);
            EventAggregator.Subscribe("ShowDroppedPackagesView", OnShowDroppedPackagesView, true);
            EventAggregator.Subscribe("CloseImportPackagesView", OnCloseImportPackagesView, true);
            
            EventAggregator.Subscribe("ShowPackageLockedView", OnShowPackageLockedView, true);
            EventAggregator.Subscribe("ClosePackageLockedView", OnClosePackageLockedView, true);
            EventAggregator.Subscribe("ShowWildcardPackageLockedView", OnShowWildcardPackageLockedView, true);
            EventAggregator.Subscribe("CloseWildcardPackageLockedView", OnCloseWildcardPackageLockedView, true);

            EventAggregator.Subscribe("ShowDeviceDetailsView", OnShowDeviceDetailsView, true);
            EventAggregator.Subscribe("CloseDeviceDetailsView", OnCloseDeviceDetailsView, true);

            // Both drag-start events use the one DragAndDropView, and LeaveDrag hides it whichever
            // kind of entity was being dragged.
            EventAggregator.Subscribe("PackagesDragged", OnPackagesDragged, true);
            EventAggregator.Subscribe("LicensesDragged", OnLicensesDragged, true);
            EventAggregator.Subscribe("LeaveDrag", OnLeaveDrag, true);

            EventAggregator.Subscribe("ShowAboutView", OnShowAboutView, true);
            EventAggregator.Subscribe("CloseAboutView", OnCloseAboutView, true);

            EventAggregator.Subscribe("ShowProtectionView", OnShowProtectionView, true);
            EventAggregator.Subscribe("CloseProtectionView", OnCloseProtectionView, true);

            EventAggregator.Subscribe("ShowProtectionView", OnShowProtectionView, true);
            EventAggregator.Subscribe("CloseProtectionView", OnCloseProtectionView, true);

            EventAggregator.Subscribe("ShowUipSettingsView", OnShowUipSettingsView, true);
            EventAggregator.Subscribe("CloseUipSettingsView", OnCloseUipSettingsView, true);

            EventAggregator.Subscribe("ShowExportSessionView", OnShowExportSessionView, true);
            EventAggregator.Subscribe("CloseExportSessionView", OnCloseExportSessionView, true);

            EventAggregator.Subscribe("ShowImportSessionView", OnShowImportSessionView, true);
            EventAggregator.Subscribe("CloseImportSessionView", OnCloseImportSessionView, true);

            EventAggregator.Subscribe("ShowMainSettingsView", OnShowMainSettingsView, true);
            EventAggregator.Subscribe("CloseMainSettingsView", OnCloseMainSettingsView, true);
        }

        private void OnCloseMainSettingsView(object obj)
        {
            CloseDialog<MainSettingsView>();
        }

        private void OnShowMainSettingsView(object obj)
        {
            ShowDialog<MainSettingsView>(obj);
        }

        private void OnCloseImportSessionView(object obj)
        {
            CloseDialog<ImportSessionView>();
        }

        private void OnShowImportSessionView(object obj)
        {
            ShowDialog<ImportSessionView>(obj);
        }

        private void OnCloseExportSessionView(object obj)
        {
            CloseDialog<ExportSessionView>();
        }

        private void OnShowExportSessionView(object obj)
        {
            ShowDialog<ExportSessionView>(obj);
        }

        private void OnCloseUipSettingsView(object obj)
        {
            CloseDialog<MainSettingsView>();
        }

        /// <summary>
        /// Opens MainSettingsView, the same view the main settings event shows, and passes the
        /// payload through unchanged.
        /// </summary>
        private void OnShowUipSettingsView(object obj)
        {
            ShowDialog<MainSettingsView>(obj);
        }

        private void OnCloseProtectionView(object obj)
        {
            CloseDialog<ProtectionView>();
        }

        private void OnShowProtectionView(object obj)
        {
            ShowDialog<ProtectionView>(obj);
        }

        private void OnCloseAboutView(object obj)
        {
            CloseDialog<AboutView>();
        }

        private void OnShowAboutView(object obj)
        {
            ShowDialog<AboutView>(obj);
        }

        private void OnPackagesDragged(object obj)
        {
            // The view model is given the entity kind and the file list before the dialog is
            // shown, so both are in place when the view appears.
            var view = ServiceContainer.GetInstance<DragAndDropView>();
            view.ViewModel.SetDraggedEntityType(DraggedEntityType.Package);
            // The as-cast gives null for any payload that is not a List<string>, so
            // SetDraggedFiles then receives null and no cast exception is thrown here.
            view.ViewModel.SetDraggedFiles(obj as List<string>);
            // Uses the overload that also takes a view type. The packages drag passes
            // DeviceTypesView and the licenses drag passes DeviceLicensesView, and the raw payload
            // goes along as the argument in both cases.
            DialogService.ShowDialog(typeof(DeviceTypesView), view, obj);
        }

        private void OnLicensesDragged(object obj)
        {
            var view = ServiceContainer.GetInstance<DragAndDropView>();
            view.ViewModel.SetDraggedEntityType(DraggedEntityType.License);
            view.ViewModel.SetDraggedFiles(obj as List<string>);
            // Mirrors the packages drag, differing only in the entity kind and the view type
            // passed to the dialog service.
            DialogService.ShowDialog(typeof(DeviceLicensesView), view, obj);
        }

        private void OnLeaveDrag(object obj)
        {
            CloseDialog<DragAndDropView>();
        }

        private void OnShowPackageLockedView(object obj)
        {
            var view = ServiceContainer.GetInstance<PackageLockedView>();
            // Both locked-package events share PackageLockedView and differ only in the localized
            // message assigned here. Each show overwrites the message, so the view shows the text
            // of the event that opened it last.
            view.ViewModel.Message = LocalizationHelper.L("The package is currently in use by some DTM instance and cannot be removed.");
            DialogService.ShowDialog(view, obj);
        }

        private void OnCloseWildcardPackageLockedView(object obj)
        {
            // Resolves and hides PackageLockedView directly. This has the same effect as
            // CloseDialog<PackageLockedView>(), which the plain close event uses, so either close
            // event hides the shared view.
            var view = ServiceContainer.GetInstance<PackageLockedView>();
            DialogService.HideDialog(view);
        }

        private void OnShowWildcardPackageLockedView(object obj)
        {
            var view = ServiceContainer.GetInstance<PackageLockedView>();
            view.ViewModel.Message = LocalizationHelper.L("The package is currently in use by some DTM instances and wildcard cannot be moved.");
            DialogService.ShowDialog(view, obj);
        }

        private void OnClosePackageLockedView(object obj)
        {
            CloseDialog<PackageLockedView>();
        }

        private void OnCloseDeviceDetailsView(object obj)
        {
            CloseDialog<DeviceTypeDetailsView>();
        }

        private void OnShowDeviceDetailsView(object obj)
        {
            ShowDialog<DeviceTypeDetailsView>(obj);
        }

        private void OnCloseImportPackagesView(object obj)
        {
            CloseDialog<ImportPackagesView>();
        }

        private void OnShowImportPackagesView(object obj)
        {
            ShowDialog<ImportPackagesView>(obj);
        }

        /// <summary>
        /// Dropped packages open the same ImportPackagesView as the import event, so
        /// CloseImportPackagesView closes the view however it was opened.
        /// </summary>
        private void OnShowDroppedPackagesView(object obj)
        {
            ShowDialog<ImportPackagesView>(obj);
        }

        /// <summary>
        /// Dropped licenses reuse ImportLicensesView, so CloseImportLicensesView closes it for both
        /// show events.
        /// </summary>
        private void OnShowDroppedLicensesView(object obj)
        {
            ShowDialog<ImportLicensesView>(obj);
        }

        private void OnCloseImportLicensesView(object obj)
        {
            CloseDialog<ImportLicensesView>();
        }

        private void OnShowImportLicensesView(object obj)
        {
            ShowDialog<ImportLicensesView>(obj);
        }

        /// <summary>
        /// Resolves T anew and asks the dialog service to hide it. The UserControl constraint
        /// limits T to view types.
        /// </summary>
        private void CloseDialog<T>() where T : UserControl
        {
            var dialog = ServiceContainer.GetInstance<T>();
            DialogService.HideDialog(dialog);
        }

        /// <summary>
        /// Resolves the view for T and shows it, passing the event payload through untouched as the
        /// dialog argument.
        /// </summary>
        private void ShowDialog<T>(object arg) where T : UserControl
        {
            var dialog = ServiceContainer.GetInstance<T>();
            DialogService.ShowDialog(dialog, arg);
        }
    }
}
