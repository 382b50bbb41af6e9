/*
 * Registers the view layer's types with the container and gives ViewModeToViewConverter a way to
 * create views from it. Compose is the entry point: it registers the dialog service, the views,
 * the view models and the region controllers, each with PerContainerLifetime, so the container
 * hands out one shared instance per registered type. Last, it installs a static resolver on the
 * converter. The converter resolves types lazily through this same container each time it needs
 * one. IDialogView is registered as an alias of LayoutView, so both resolve to the same object.
 */
using ZenbeFen.DtmManager.View.Converters;
using ZenbeFen.DtmManager.View.Controllers;
using ZenbeFen.DtmManager.View.Interfaces;
using ZenbeFen.DtmManager.View.Views;
using ZenbeFen.DtmManager.View.Views.Details;
using ZenbeFen.DtmManager.View.Views.Import;
using ZenbeFen.DtmManager.View.Views.Import.PackageSteps;
using ZenbeFen.DtmManager.View.Views.Login;
using ZenbeFen.DtmManager.View.Views.Options;
using ZenbeFen.DtmManager.View.Views.Options.ExportSession;
using ZenbeFen.DtmManager.View.Views.Options.ExportSession.Steps;
using ZenbeFen.DtmManager.View.Views.Options.ImportSession;
using ZenbeFen.DtmManager.View.Views.Toolbars;
using ZenbeFen.DtmManager.View.ViewModels;
using ZenbeFen.DtmManager.View.ViewModels.Details;
using ZenbeFen.DtmManager.View.ViewModels.Details.Tabs;
using ZenbeFen.DtmManager.View.ViewModels.Import;
using ZenbeFen.DtmManager.View.ViewModels.Login;
using ZenbeFen.DtmManager.View.ViewModels.Options;
using ZenbeFen.DtmManager.View.ViewModels.Options.ExportSession;
using ZenbeFen.DtmManager.View.ViewModels.Options.ImportSession;
using ZenbeFen.DtmManager.View.ViewModels.Toolbars;
using ZenbeFen.Infrastructure.LightInject;
using System;

namespace ZenbeFen.DtmManager.View
{
    /// <summary>
    /// Holds no state of its own; a container calls Compose to load these registrations.
    /// </summary>
    public class CompositionRoot : ICompositionRoot
    {
        /// <summary>
        /// The resolver lambda captures serviceRegistry and only calls into it when the converter
        /// runs. The converter therefore sees everything registered by that time, including every
        /// type added in the four groups.
        /// </summary>
        public void Compose(IServiceRegistry serviceRegistry)
        {
            RegisterServices(serviceRegistry);
            RegisterViews(serviceRegistry);
            RegisterViewModels(serviceRegistry);
            RegisterControllers(serviceRegistry);

            // TypeResolver is static, so composing a second container replaces the resolver for
            // every converter instance. The registry passed in must also implement
            // IServiceFactory, because the lambda resolves through that cast.
            ViewModeToViewConverter.TypeResolver = type => ResolveType(serviceRegistry as IServiceFactory, type);
        }

        /// <summary>
        /// Because the registrations use PerContainerLifetime, each call for the same type returns
        /// the same instance.
        /// </summary>
        private static object ResolveType(IServiceFactory factory, Type type)
        {
            return factory.GetInstance(type);
        }

        /// <summary>
        /// Controllers are registered by concrete type only, one instance per container each.
        /// </summary>
        private void RegisterControllers(IServiceRegistry serviceRegistry)
        {
            serviceRegistry.Register<RootRegionController>(new PerContainerLifetime());
            serviceRegistry.Register<ManagePackagesController>(new PerContainerLifetime());
            serviceRegistry.Register<DialogRegionController>(new PerContainerLifetime());
            serviceRegistry.Register<LoginRegionController>(new PerContainerLifetime());
            serviceRegistry.Register<ToolbarRegionController>(new PerContainerLifetime());
        }

        /// <summary>
        /// Consumers that ask for IDialogService receive DialogService, and with one instance per
        /// container they all share that object.
        /// </summary>
        private static void RegisterServices(IServiceRegistry serviceRegistry)
        {
            serviceRegistry.Register<IDialogService, DialogService>(new PerContainerLifetime());
        }

        private static void RegisterViews(IServiceRegistry serviceRegistry)
        {
            // LayoutView is registered as a concrete single instance so that the IDialogView
            // factory below can hand out that same object.
            serviceRegistry.Register<LayoutView>(new PerContainerLifetime());
            // The factory delegate makes IDialogView an alias rather than a second object:
            // f.GetInstance<LayoutView>() returns the per-container LayoutView. Code asking for
            // IDialogView therefore works on the same instance that LayoutView consumers get.
            serviceRegistry.Register<IDialogView>(f => f.GetInstance<LayoutView>(), new PerContainerLifetime());
            serviceRegistry.Register<ToolbarView>(new PerContainerLifetime());
            serviceRegistry.Register<ContentView>(new PerContainerLifetime());
            serviceRegistry.Register<StatusbarView>(new PerContainerLifetime());


            // Each view is a single instance per container, so resolving a view type twice yields
            // the same element. WPF can place such an element under only one parent at a time.
            serviceRegistry.Register<DeviceTypesView>(new PerContainerLifetime());
            serviceRegistry.Register<DeviceLicensesView>(new PerContainerLifetime());
            serviceRegistry.Register<ImportPackagesView>(new PerContainerLifetime());
            serviceRegistry.Register<ImportLicensesView>(new PerContainerLifetime());
            serviceRegistry.Register<LoginLayoutView>(new PerContainerLifetime());
            serviceRegistry.Register<LoginView>(new PerContainerLifetime());
            serviceRegistry.Register<EnterPasswordView>(new PerContainerLifetime());
            serviceRegistry.Register<ConfirmResetView>(new PerContainerLifetime());
            serviceRegistry.Register<NoResetView>(new PerContainerLifetime());

            // Toolbar views are registered next to the content views whose toolbars they are, each
            // as its own single instance.
            serviceRegistry.Register<DeviceLicensesToolbarView>(new PerContainerLifetime());
            serviceRegistry.Register<BralaTiasToolbarView>(new PerContainerLifetime());

            serviceRegistry.Register<FilterPackagesView>(new PerContainerLifetime());
            serviceRegistry.Register<FilterLicensesView>(new PerContainerLifetime());
            serviceRegistry.Register<ManagePackagesView>(new PerContainerLifetime());

            // The details view and its tabs are registered as separate types, so each tab is
            // resolved on its own rather than created inside the details view.
            serviceRegistry.Register<DeviceTypeDetailsView>(new PerContainerLifetime());
            // The details tabs, shown through the ViewModeToViewConverter (ViewResolver) like the wizard steps.
            serviceRegistry.Register<Views.Details.Tabs.DetailsTabView>(new PerContainerLifetime());
            serviceRegistry.Register<Views.Details.Tabs.AttachmentsTabView>(new PerContainerLifetime());
            serviceRegistry.Register<Views.Details.Tabs.UipsTabView>(new PerContainerLifetime());

            // Views for drag and drop, the locked-package state and read-only mode are all single
            // instances like the rest.
            serviceRegistry.Register<DragAndDropView>(new PerContainerLifetime());
            serviceRegistry.Register<PackageLockedView>(new PerContainerLifetime());
            serviceRegistry.Register<ReadOnlyModeView>(new PerContainerLifetime());

            // Each options page pairs a content view with a toolbar view, and the two are
            // registered as separate single instances.
            serviceRegistry.Register<AboutView>(new PerContainerLifetime());
            serviceRegistry.Register<AboutToolbarView>(new PerContainerLifetime());
            serviceRegistry.Register<ProtectionView>(new PerContainerLifetime());
            serviceRegistry.Register<ProtectionToolbarView>(new PerContainerLifetime());
            serviceRegistry.Register<UipSettingsView>(new PerContainerLifetime());
            serviceRegistry.Register<UipSettingsToolbarView>(new PerContainerLifetime());
            serviceRegistry.Register<MainSettingsView>(new PerContainerLifetime());
            serviceRegistry.Register<MainSettingsToolbarView>(new PerContainerLifetime());

            // The export and import session views follow the same pairing of content view and
            // toolbar view.
            serviceRegistry.Register<ExportSessionView>(new PerContainerLifetime());
            serviceRegistry.Register<ExportSessionToolbarView>(new PerContainerLifetime());

            serviceRegistry.Register<ImportSessionView>(new PerContainerLifetime());
            serviceRegistry.Register<ImportSessionToolbarView>(new PerContainerLifetime());

            // Several step views share a simple name across the wizards, such as LocationStepView
            // and ImportStepView. The namespace prefixes pick the right one, since the using
            // directives import more than one namespace that holds a LocationStepView.
            // ExportStepView and PreparationsStepView are unique among the imported namespaces, so
            // they appear bare.
            serviceRegistry.Register<Views.Options.ExportSession.Steps.LocationStepView>(new PerContainerLifetime());
            serviceRegistry.Register<ExportStepView>(new PerContainerLifetime());

            // The import session steps live in a namespace not imported above, so both are written
            // with their full prefix.
            serviceRegistry.Register<Views.Options.ImportSession.Steps.LocationStepView>(new PerContainerLifetime());
            serviceRegistry.Register<Views.Options.ImportSession.Steps.ImportStepView>(new PerContainerLifetime());

            // The license import steps likewise come from a namespace not imported above.
            serviceRegistry.Register<Views.Import.LicenseSteps.LocationStepView>(new PerContainerLifetime());
            serviceRegistry.Register<Views.Import.LicenseSteps.ImportStepView>(new PerContainerLifetime());

            serviceRegistry.Register<Views.Import.PackageSteps.LocationStepView>(new PerContainerLifetime());
            serviceRegistry.Register<PreparationsStepView>(new PerContainerLifetime());
            serviceRegistry.Register<Views.Import.PackageSteps.ImportStepView>(new PerContainerLifetime());
        }
        
        /// <summary>
        /// View models are single instances too, so a view model keeps its state between the times
        /// its view is shown, and every consumer sees the same object.
        /// </summary>
        private static void RegisterViewModels(IServiceRegistry serviceRegistry)
        {
            // LayoutViewModel is resolved once per container, matching the single LayoutView that
            // also serves as IDialogView.
            serviceRegistry.Register<LayoutViewModel>(new PerContainerLifetime());

            serviceRegistry.Register<FilterPackagesViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<FilterLicensesViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<ManagePackagesViewModel>(new PerContainerLifetime());

            serviceRegistry.Register<DeviceTypesViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<DeviceLicensesViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<StatusBarViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<ImportPackagesViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<ImportLicensesViewModel>(new PerContainerLifetime());

            serviceRegistry.Register<EnterPasswordViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<ConfirmResetViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<NoResetViewModel>(new PerContainerLifetime());

            serviceRegistry.Register<DeviceLicensesToolbarViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<BralaTiasToolbarViewModel>(new PerContainerLifetime());

            // The details view model and the tab view models below are registered separately, so
            // each tab view model is one shared instance, independent of the details view model.
            serviceRegistry.Register<DeviceTypeDetailsViewModel>(new PerContainerLifetime());

            serviceRegistry.Register<DragAndDropControlViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<PackageLockedViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<LoginViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<ReadOnlyModeViewModel>(new PerContainerLifetime());

            // These pair with the tab views registered above; one instance per type serves every
            // place a tab is resolved.
            serviceRegistry.Register<AttachmentsTabViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<UipsTabViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<DetailsTabViewModel>(new PerContainerLifetime());

            serviceRegistry.Register<AboutViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<AboutToolbarViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<ProtectionViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<ProtectionToolbarViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<UipSettingsViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<UipSettingsToolbarViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<MainSettingsViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<MainSettingsToolbarViewModel>(new PerContainerLifetime());

            // Session view models are registered in pairs with their toolbar view models,
            // mirroring the view registrations.
            serviceRegistry.Register<ExportSessionViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<ExportSessionToolbarViewModel>(new PerContainerLifetime());

            serviceRegistry.Register<ImportSessionViewModel>(new PerContainerLifetime());
            serviceRegistry.Register<ImportSessionToolbarViewModel>(new PerContainerLifetime());
        }
    }
}
