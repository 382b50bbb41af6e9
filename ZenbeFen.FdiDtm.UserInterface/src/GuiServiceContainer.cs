/*
 * Builds the dependency-injection container for the user interface layer by adding GUI
 * registrations on top of the container that DtmServiceContainer.CreateEmpty returns. Many
 * services are registered as factory lambdas, so helpers such as GetUipHostingSettings and
 * GetUidSettings read the GUI environment only when the service is resolved, not when CreateNew
 * runs. Services given a PerContainerLifetime are shared by everything resolved from one
 * container, and IGuiEnvironment is the shared source of paths, options, language and DTM type
 * info. Some registrations take resolve-time arguments: a UIP Guid, a function id, or a function
 * instance with its parent edit context.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Extensions;
using ZenbeFen.FdiDtm.Common.Constants;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Data;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.FdiDtm.DeviceModelManagement.Licensing;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.UserInterface.EmbeddedWindowManagement;
using ZenbeFen.FdiDtm.UserInterface.FdiLayer;
using ZenbeFen.Infrastructure.LightInject;
using Fdi.Frame;
using Fdi.Ui;
using FdiFrame = ZenbeFen.FdiDtm.UserInterface.FdiLayer.FdiFrame;
using FdtFrame = Fdt.Frame.IFrame;

namespace ZenbeFen.FdiDtm.UserInterface
{
    public class GuiServiceContainer
    {
        public static IServiceContainer CreateEmpty()
        {
            // Returns the base container without GUI registrations; CreateNew builds on it.
            return DtmServiceContainer.CreateEmpty();
        }

        public static IServiceContainer CreateNew()
        {
            var serviceContainer = CreateEmpty();

            serviceContainer.Register<IDbLogger, DbLogger>();
            serviceContainer.Register<IDbEngineSettings, DbEngineSettings>();
            serviceContainer.Register<IDbEngine, DbEngine>();
            // PerContainerLifetime gives one localizer instance that is reused by every resolve
            // from this container.
            serviceContainer.Register<ILocalizer, DbLocalizer>(new PerContainerLifetime());
            serviceContainer.Register<ILicenseValidator, LicenseValidator>(new PerContainerLifetime());

            serviceContainer.Register<DtmInstanceId>();
            serviceContainer.Register<IGuiEnvironment, GuiEnvironment>(new PerContainerLifetime());
            // Resolving IDtmServiceEnvironment returns the same per-container IGuiEnvironment
            // object, so both interfaces see one environment.
            serviceContainer.Register<IDtmServiceEnvironment>(factory => factory.GetInstance<IGuiEnvironment>());

            // The Guid is supplied by the caller at resolve time, and each resolve builds new
            // UipUserSettings for that UIP id.
            serviceContainer.Register<Guid, IUserSettings>((factory, uipId) => new UipUserSettings(factory.GetInstance<IGuiEnvironment>(), uipId));
            // Registered under the name "Factory"; resolving it calls EditContextFactory with the
            // function instance and the parent edit context given as arguments.
            serviceContainer.Register<DtmFunctionInstanceInfo, EditContext, EditContext>(EditContextFactory, "Factory");
            serviceContainer.Register<IFdiFrame, FdiFrame>();

            serviceContainer.Register<IDeviceWindowFactory, DeviceWindowFactory>();
            serviceContainer.Register<IDefaultUipManagerClientSite, UipManagerClientSite>();
            serviceContainer.Register<IDeviceInstanceUiManagerClientSite, UiManagerClientSite>();

            // Hosting settings are computed from the environment at resolve time and are passed to
            // the UIP manager below.
            serviceContainer.Register(factory => GetUipHostingSettings(factory.GetInstance<IGuiEnvironment>()));

            serviceContainer.Register<IUipManager>(factory => Fdi.Ui.UiEngine.CreateDefaultUipManager(factory.GetInstance<IDefaultUipManagerClientSite>(),
                                                                                                              factory.GetInstance<IDeviceWindowFactory>(),
                                                                                                              factory.GetInstance<Fdi.Ui.DefaultUipManager.UipHostingSettings>()));

            // The culture comes from the environment's DtmLanguage name, and
            // CultureInfo.GetCultureInfo throws CultureNotFoundException for a name it does not
            // recognise.
            serviceContainer.Register<IDeviceInstanceUiManager>(factory => Fdi.Ui.UiEngine.CreateDeviceInstanceUiManager(factory.GetInstance<IDeviceInstanceUiManagerClientSite>(),
                                                                                                      GetUidSettings(factory),
                                                                                                      RegionInfo.CurrentRegion,
                                                                                                      CultureInfo.GetCultureInfo(factory.GetInstance<IGuiEnvironment>().DtmLanguage)));

            serviceContainer.Register<HostDtmUiMessaging>(new PerContainerLifetime());
            serviceContainer.Register<EmbeddedFunctionManager>(new PerContainerLifetime());
            // EmbeddedFunctionManager is per-container, so every frame proxy resolved here
            // forwards to the same manager.
            serviceContainer.Register<FdtFrame>(factory => new EmbeddedFunctionManagerFdtFrameProxy(factory.GetInstance<EmbeddedFunctionManager>()));
            serviceContainer.Register<Fdt.Dtm.CommonComponent.UserInterface.UserInterfaceFunction>();
            // The int argument is the function id, and each resolve creates a view model with a
            // fresh Guid from Guid.NewGuid.
            serviceContainer.Register<int, EmbeddedFunctionViewModel>(
                            (factory, functionId) => new EmbeddedFunctionViewModel(factory.GetInstance<IGuiEnvironment>(),
                                                                                    functionId, Guid.NewGuid(),
                                                                                    factory.GetInstance<Fdt.Dtm.CommonComponent.UserInterface.UserInterfaceFunction>(),
                                                                                    factory.GetInstance<FdtFrame>()));

            serviceContainer.Register<DtmFunctionHeaderParametersSubscription>();
            serviceContainer.Register<AboutBoxContent>();

            return serviceContainer;
        }

        /// <summary>
        /// A modal function or a dynamic action gets a context chained to parentEditContext, and
        /// any other function gets a standalone context using its online flag. The context and its
        /// DeviceAccess are then registered as instances, so later resolves from the same container
        /// return these objects.
        /// </summary>
        private static EditContext EditContextFactory(IServiceFactory factory, DtmFunctionInstanceInfo functionInstance, EditContext parentEditContext)
        {
            var editContext = functionInstance.IsModal || KnownFunction.IsDynamicAction(functionInstance.Function.Id)
                        ? new EditContext(factory.GetInstance<IGuiEnvironment>(),
                                                                    parentEditContext)
                        : new EditContext(factory.GetInstance<IGuiEnvironment>(),
                                                                    functionInstance.Function.IsOnline);

            // The cast works only if the factory also implements IServiceRegistry, and otherwise
            // throws InvalidCastException.
            var serviceRegistry = (IServiceRegistry)factory;
            serviceRegistry.RegisterInstance(editContext);
            serviceRegistry.RegisterInstance(editContext.DeviceAccess);

            return editContext;
        }

        private static UidSettings GetUidSettings(IServiceFactory factory)
        {
            // The protocol is read from the EDD identifier in the DTM type info of the GUI
            // component.
            var protocol = new EddGuid(factory.GetInstance<IGuiEnvironment>().GuiComponent
                                                                                          .GetDtmTypeInfo().Id).Protocol;
            // For example, a HART device gets HartLayoutSettings, and any protocol not listed
            // falls back to GenericLayoutSettings.
            var uidLayoutSettings = protocol switch
                                    {
                                        CommunicationProtocol.Profibus => UidLayoutSettings.ProfibusLayoutSettings,
                                        CommunicationProtocol.HART => UidLayoutSettings.HartLayoutSettings,
                                        CommunicationProtocol.Profinet => UidLayoutSettings.ProfinetLayoutSettings,
                                        _ => UidLayoutSettings.GenericLayoutSettings,
                                    };

            return new UidSettings(false, uidLayoutSettings, false);
        }

        /// <summary>
        /// Builds UIP hosting settings with each host application path resolved against
        /// DtmRootPath, and adds logon credentials when the options provide them. For example, with
        /// root "C:\Dtm" a value "Host\App.exe" becomes "C:\Dtm\Host\App.exe", while an already
        /// rooted value is returned by Path.Combine unchanged.
        /// </summary>
        private static Fdi.Ui.DefaultUipManager.UipHostingSettings GetUipHostingSettings(IGuiEnvironment env)
        {
            var options = env.DtmOptions;

            var defaultSettings = new Fdi.Ui.DefaultUipManager.UipHostingSettings();
            var uipHostApplications = defaultSettings.UipHostApplications
                                                     .ToDictionary(kvp => kvp.Key,
                                                                   kvp => Path.Combine(env.DtmRootPath, kvp.Value));

            try
            {
                // The key only has to be present, and its value is not read.
                if (options.ContainsKey("NO_UIP_EXECUTION_CREDENTIALS"))
                {
                    return new Fdi.Ui.DefaultUipManager.UipHostingSettings(uipHostApplications);
                }

                // If the option is absent, username is null, and the Split below then throws,
                // which the catch turns into settings without credentials.
                options.TryGetValue("UIP_EXECUTION_USERNAME", out var username);

                var found = options.TryGetValue("UIP_EXECUTION_PASSWORD", out var encryptedPass);

                // A missing or empty password skips the credential path and falls through to plain
                // settings.
                if (found && !string.IsNullOrEmpty(encryptedPass))
                {
                    string domain = null;
                    // The split is at the first backslash or at-sign only, so "A\b" gives domain
                    // "A" and user "b", and "b@A" gives domain "A" and user "b". A name with
                    // neither keeps a null domain.
                    var usernameElements = username.Split(new[] { '\\', '@' }, 2);

                    if (usernameElements.Length > 1)
                    {
                        // The character at the first element's length is the separator that Split
                        // found; for "b@A" the first element is "b", so username[1] is '@'.
                        var isAtForm = username[usernameElements[0].Length] == '@';
                        domain = isAtForm ? usernameElements[1] : usernameElements[0];
                        username = isAtForm ? usernameElements[0] : usernameElements[1];
                    }

                    // The stored password is decrypted with the options key constant, and any
                    // exception from the decryption is caught below.
                    var decrypted = encryptedPass.Decrypt(DatabaseConstants.Options.CK);

                    return new Fdi.Ui.DefaultUipManager.UipHostingSettings(uipHostApplications, null, domain, username, decrypted);
                }
            }
            catch
            {
                // ignored
            }

            // Reached when no password is configured or when an exception was swallowed, so host
            // applications are still configured.
            return new Fdi.Ui.DefaultUipManager.UipHostingSettings(uipHostApplications);
        }

        /// <summary>
        /// Produces a per-function service name; for example, function id 7 gives
        /// "EmbeddedFunctionInstanceId[7]".
        /// </summary>
        public static string FormatEmbeddedFunctionServiceName(int functionId)
        {
            return $"EmbeddedFunctionInstanceId[{functionId}]";
        }
    }
}
