/*
 * Holds the catalogue of DTM functions and the helpers around it. Each running function is a
 * DtmFunctionInstance, which is turned into a serializable DtmFunctionInstanceInfo on request.
 * KnownFunction fixes the numeric ids, the reserved ranges and the template definitions.
 * DynamicFunctionIdGenerator hands out ids inside a reserved range that are checked against the
 * fixed ids at construction. DtmMessageRouter sends each request message to the handler registered
 * for its exact runtime type. DtmLocalization picks the DTM language from the product settings and
 * translations, falling back to en-US when the requested language is not available.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZenbeFen.FdiDtm.CommunicationManagement;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.Core.Extensions.Extensions;
using ZenbeFen.FdiDtm.DatasetManagement;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.FdiDtm.FunctionManagement.UiEngineFunctions;
using ZenbeFen.FdiDtm.UiEngine.FecWindow;
using ZenbeFen.Infrastructure.LightInject;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Extensions;
using FdiStandard;

namespace ZenbeFen.FdiDtm.FunctionManagement
{
    /// <summary>
    /// Runtime record of one opened function; the two monitors travel with the instance but are
    /// left out of the serializable snapshot.
    /// </summary>
    internal sealed class DtmFunctionInstance
    {
        public Guid InstanceId { get; set; }
        public DtmFunction Function { get; set; }
        public bool IsModal { get; set; }
        public int GuiLockLevel { get; set; }

        public IDatasetTransactionMonitor DataseTransactionMonitor { get; set; }
        public IDeviceConnectionMonitor DeviceConnectionMonitor { get; set; }

        /// <summary>
        /// Copies id, lock level and modality, and localizes the function through ToFunctionInfo;
        /// Function must be set before this is called.
        /// </summary>
        public DtmFunctionInstanceInfo ToFunctionInstanceInfo(ILocalizer localizer)
        {
            return new DtmFunctionInstanceInfo
            {
                InstanceId = this.InstanceId,
                GuiLockLevel = this.GuiLockLevel,
                IsModal = this.IsModal,
                Function = this.Function.ToFunctionInfo(localizer),
            };
        }
    }

    /// <summary>
    /// Dispatch table from a request message type to its handler; handlers are added with Register
    /// before any Execute and are dropped again on Dispose.
    /// </summary>
    internal class DtmMessageRouter : IDisposable
    {
        /// <summary>
        /// Handlers are stored with the base message type so that one map can hold all of them; the
        /// key is the concrete message type.
        /// </summary>
        private readonly Dictionary<Type, Action<ManualDtmOperation<Fdt.Dtm.DtmResponseMessage>, DtmOperationCancellationToken, Fdt.Dtm.DtmRequestMessage, IProgressConnector>> _MessageHandlerMap;

        public DtmMessageRouter()
        {
            _MessageHandlerMap = new Dictionary<Type, Action<ManualDtmOperation<Fdt.Dtm.DtmResponseMessage>, DtmOperationCancellationToken, Fdt.Dtm.DtmRequestMessage, IProgressConnector>>();
        }

        /// <summary>
        /// A second Register for the same T throws from Dictionary.Add, so each message type has at
        /// most one handler.
        /// </summary>
        public void Register<T>(Action<ManualDtmOperation<Fdt.Dtm.DtmResponseMessage>, DtmOperationCancellationToken, T, IProgressConnector> messageHandler)
            where T : Fdt.Dtm.DtmRequestMessage
        {
            // The wrapper casts back to T; it can only be reached with a message whose runtime
            // type equals typeof(T), so the cast holds.
            _MessageHandlerMap.Add(typeof(T), (context, cancellationToken, message, progressConnector) =>
                messageHandler(context, cancellationToken, (T)message, progressConnector));
        }

        /// <summary>
        /// Lookup uses the exact runtime type, so a subclass of a registered message type does not
        /// match and raises KeyNotFoundException, as does any unregistered type.
        /// </summary>
        public void Execute(ManualDtmOperation<Fdt.Dtm.DtmResponseMessage> context, DtmOperationCancellationToken cancellationToken, Fdt.Dtm.DtmRequestMessage requestMessage, IProgressConnector progress)
        {
            _MessageHandlerMap[requestMessage.GetType()](context, cancellationToken, requestMessage, progress);
        }

        /// <summary>
        /// After Dispose the router has no handlers, and every Execute fails until new handlers are
        /// registered.
        /// </summary>
        public void Dispose()
        {
            _MessageHandlerMap.Clear();
        }
    }

    /// <Summary>
    /// Defines the external functions DTM supports with entity names, functions IDs, labels, etc.
    /// </Summary>
    internal static class KnownFunction
    {
        [System.Reflection.Obfuscation(Exclude = true)]
        internal static class Id
        {
            public const int About = 1;
            public const int OnlineParametrization = 2;
            public const int ProcessVariables = 3;
            public const int Diagnostic = 4;
            public const int Maintenance = 5;
            public const int OfflineParametrization = 6;
            public const int BusMasterConfiguration = 7;

            // IDs reserved for functions defined by device model.
            public const int DynamicWindowFirst = 1_000;
            /// <summary>
            /// Ranges are inclusive at both ends, so each window holds 101 ids; for example 1000
            /// and 1100 are both dynamic window ids.
            /// </summary>
            public const int DynamicWindowLast = 1_100;
            public const int DynamicDialogFirst = 2_000;
            public const int DynamicDialogLast = 2_100;
            public const int DynamicMethodFirst = 3_000;
            public const int DynamicMethodLast = 3_100;
            public const int DynamicActionFirst = 3_500;
            public const int DynamicActionLast = 3_600;
            public const int DynamicUipWindowFirst = 4_000;
            public const int DynamicUipWindowLast = 4_100;
            public const int DynamicUipDialogFirst = 5_000;
            public const int DynamicUipDialogLast = 5_100;
            /// <summary>
            /// Single fixed id; its name does not start with "Dynamic", so
            /// DynamicFunctionIdGenerator treats it as a fixed id that no generated range may
            /// contain.
            /// </summary>
            public const int UipMessageDialog = 6000;
        }

        /// <summary>
        /// Kept outside Id, so the reflection scan in DynamicFunctionIdGenerator does not see this
        /// value.
        /// </summary>
        internal static class IdOffset
        {
            public const int EmbeddedFunction = 7_000;
        }

        internal static class Template
        {
            /// <summary>
            /// Shared static template; it is marked with a custom entity name, unlike the device
            /// model menus below.
            /// </summary>
            public static readonly DtmFunction About = new DtmFunction
            {
                Id = Id.About,
                Label = new LazyLocalizedString(alize => alize.Loc("About...")),
                ToolTip = new LazyLocalizedString(alize => alize.Loc("About...")),
                IsOnline = false,
                IsModal = false,
                Enabled = true,
                Visible = true,
                EntityName = @"/AboutBox",
                IsEntityNameCustom = true,
            };

            public static readonly DtmFunction BusMasterConfiguration = new DtmFunction
            {
                Id = Id.BusMasterConfiguration,
                Label = new LazyLocalizedString(alize => alize.Loc("Bus Master Configuration")),
                ToolTip = new LazyLocalizedString(alize => alize.Loc("Bus Master Configuration.")),
                IsOnline = false,
                IsModal = false,
                Enabled = true,
                Visible = true,
                EntityName = @"/BusMasterConfiguration",
                IsEntityNameCustom = true,
            };

            public static readonly DtmFunction OnlineParametrization = new DtmFunction
            {
                Id = Id.OnlineParametrization,
                Label = new LazyLocalizedString(alize => alize.Loc("Online Parametrization")),
                ToolTip = new LazyLocalizedString(alize => alize.Loc("The online parameters of the device.")),
                IsOnline = true,
                IsModal = false,
                Enabled = true,
                Visible = true,
                EntityName = @"/device_root_menu",
                FallbackEntityNames = new string[] { "/root_menu" },
                ApplicationId = Fdt.ApplicationId.Default,
            };

            public static readonly DtmFunction OfflineParametrization = new DtmFunction
            {
                Id = Id.OfflineParametrization,
                Label = new LazyLocalizedString(alize => alize.Loc("Offline Parametrization")),
                ToolTip = new LazyLocalizedString(alize => alize.Loc("The offline parameters of the device.")),
                IsOnline = false,
                IsModal = false,
                Enabled = true,
                Visible = true,
                EntityName = @"/offline_root_menu",
                ApplicationId = Fdt.ApplicationId.Offline,
            };

            public static readonly DtmFunction Diagnostic = new DtmFunction
            {
                Id = Id.Diagnostic,
                Label = new LazyLocalizedString(alize => alize.Loc("Diagnostic")),
                ToolTip = new LazyLocalizedString(alize => alize.Loc("The diagnostic parameters of the device.")),
                IsOnline = true,
                IsModal = false,
                Enabled = true,
                Visible = true,
                EntityName = @"/diagnostic_root_menu",
                ApplicationId = Fdt.ApplicationId.Diagnostic,
            };

            public static readonly DtmFunction ProcessVariables = new DtmFunction
            {
                Id = Id.ProcessVariables,
                Label = new LazyLocalizedString(alize => alize.Loc("Process Variables")),
                ToolTip = new LazyLocalizedString(alize => alize.Loc("The process parameters of the device.")),
                IsOnline = true,
                IsModal = false,
                Enabled = true,
                Visible = true,
                EntityName = @"/process_variables_root_menu",
                ApplicationId = Fdt.ApplicationId.ProcessVariables,
            };

            /// <summary>
            /// Unlike the other online templates, this one sets no ApplicationId.
            /// </summary>
            public static readonly DtmFunction Maintenance = new DtmFunction
            {
                Id = Id.Maintenance,
                Label = new LazyLocalizedString(alize => alize.Loc("Maintenance")),
                ToolTip = new LazyLocalizedString(alize => alize.Loc("The maintenance parameters of the device.")),
                IsOnline = true,
                IsModal = false,
                Enabled = true,
                Visible = true,
                EntityName = @"/maintenance_root_menu",
            };
        }

        /// <summary>
        /// Inclusive range test: 3000 and 3100 return true, while 2999 and 3101 return false.
        /// </summary>
        public static bool IsDynamicMethod(this int functionId)
        {
            return (functionId >= Id.DynamicMethodFirst) && (functionId <= Id.DynamicMethodLast);
        }

        /// <summary>
        /// Inclusive 3500..3600, which does not overlap the method range, so an id is a method, an
        /// action, or neither.
        /// </summary>
        public static bool IsDynamicAction(this int functionId)
        {
            return (functionId >= Id.DynamicActionFirst) && (functionId <= Id.DynamicActionLast);
        }
    }

    /// <summary>
    /// Serializable, already localized view of a function; labels are plain strings here rather
    /// than lazy localized values.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class DtmFunctionInfo
    {
        [System.Runtime.Serialization.DataMember]
        public int Id { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Label { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ToolTip { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool IsOnline { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool IsModal { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string EntityName { get; set; }
    }

    /// <summary>
    /// Serializable form of a DtmFunctionInstance without the monitors.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class DtmFunctionInstanceInfo
    {
        [System.Runtime.Serialization.DataMember]
        public Guid InstanceId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool IsModal { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int GuiLockLevel { get; set; }

        [System.Runtime.Serialization.DataMember]
        public DtmFunctionInfo Function { get; set; }
    }

    // Not a generic IdGenerator since its range start needs to be greater than other functions handled by UI Engine
    internal sealed class DynamicFunctionIdGenerator
    {
        /// <summary>
        /// Holds the last id handed out; it starts at startId, so startId itself is never returned.
        /// </summary>
        private int _Id;
        private readonly int _MaxId;

        /// <summary>
        /// Filled once per process by the static constructor and only read afterwards.
        /// </summary>
        private static readonly List<int> WellKnownIds;

        /// <summary>
        /// Takes the const fields of KnownFunction.Id and drops the range bounds by their "Dynamic"
        /// name prefix; the ids 1..7 and UipMessageDialog 6000 remain.
        /// </summary>
        static DynamicFunctionIdGenerator()
        {
            // Gather all the KnownFunction.Id constant values of KnownFunction.Id
            // the generated func ids must not clash with any of the well known ids.
            WellKnownIds = typeof(KnownFunction.Id).GetFields( System.Reflection.BindingFlags.Static | 
                                                               System.Reflection.BindingFlags.Public | 
                                                               System.Reflection.BindingFlags.FlattenHierarchy)
                                                    .Where(fi => fi.IsLiteral && !fi.IsInitOnly && !fi.Name.StartsWith("Dynamic"))
                                                    .Select(fi => (int) fi.GetRawConstantValue())
                                                    .ToList();
        }

        /// <summary>
        /// Both bounds are checked as inclusive. For example (5000, 6000) throws because 6000 is a
        /// fixed id, while (5000, 5100) passes.
        /// </summary>
        public DynamicFunctionIdGenerator(int startId, int endId)
        {
            // Ensure that generated ids do not overlap any of the static function ids (KnownFunction.Id)
            // in the requested id range.
            if (startId >= endId)
                throw new ArgumentOutOfRangeException(nameof(startId), @"startId needs to be smaller than endId");

            foreach (var wellKnownId in WellKnownIds)
            {
                if (wellKnownId >= startId && wellKnownId <= endId)
                {
                    throw new ArgumentOutOfRangeException(nameof(startId), $@"Static function id {wellKnownId} is inside of the given range");
                }
            }

            // NewId increments before it returns, so with (1000, 1100) the ids issued are 1001
            // through 1100, giving 100 ids in all.
            _Id = startId;
            _MaxId = endId;
        }

        /// <summary>
        /// The increment is atomic, so concurrent callers never get the same id.
        /// </summary>
        public int NewId()
        {
            int newId = System.Threading.Interlocked.Increment(ref _Id);
            // Once the range is used up, this call and every later call throw; the counter still
            // goes up on each failed call.
            if (newId > _MaxId)
                throw new InvalidOperationException(@"New generated id is out of range.");
            return newId;
        }
    }

    internal static class DtmLocalization
    {
        private const string FallbackWarning = "Falling back to default language because the language which was set is not supported or not allowed in the product settings.";
        /// <summary>
        /// Fallback culture for every language lookup in this class and the entry added when no
        /// other language qualifies.
        /// </summary>
        internal static readonly CultureInfo DefaultCulture = CultureInfo.GetCultureInfo("en-US");

        /// <summary>
        /// Uses the language from the init data, or the current thread's UI culture when none is
        /// given; an unavailable language becomes en-US and a warning is logged.
        /// </summary>
        internal static string DetectDtmLanguage(this IDtmEnvironment env)
        {
            var langCode = env.DtmInitData.DtmLanguage ?? System.Threading.Thread.CurrentThread.CurrentUICulture.Name;

            if (!env.IsLanguageAvailable(langCode))
            {
                langCode = DefaultCulture.Name;
                env.Logger.LogWarning(typeof(DtmLocalization), FallbackWarning);
            }
            return langCode;
        }

        /// <summary>
        /// Converts an LCID to a culture name; an unavailable culture gives en-US with a warning.
        /// </summary>
        internal static string DetectDtmLanguage(this IDtmServiceEnvironment env, int languageId, bool throwException = false)
        {
            string langCode;
            try
            {
                // An unknown or invalid LCID makes GetCultureInfo throw, which leads to the catch
                // below.
                langCode = CultureInfo.GetCultureInfo(languageId).Name;
                if (!env.IsLanguageAvailable(langCode))
                {
                    langCode = DefaultCulture.Name;
                    env.Logger.LogWarning(typeof(DtmLocalization), FallbackWarning);
                }
            }
            catch
            {
                // With throwException false, a failed lookup returns en-US without logging a
                // warning.
                if (throwException)
                    throw;
                langCode = DefaultCulture.Name;
            }
            return langCode;
        }

        /// <summary>
        /// Returns available languages from product settings & translation table
        /// </summary>
        internal static List<int> GetAvailableLanguagesAsLcid(this IDtmServiceEnvironment env)
        {
            // Each culture name is turned into its LCID through GetCultureInfo, so an unknown name
            // in the settings makes this throw.
            return env.GetAvailableLanguages().Select(languageCode => CultureInfo.GetCultureInfo(languageCode).LCID).ToList();
        }

        /// <summary>
        /// Takes the supported languages from the product settings and narrows them to the cultures
        /// that have a translation of the About label.
        /// </summary>
        private static List<string> GetAvailableLanguages(this IDtmServiceEnvironment env)
        {
            var settings = env.IoC.GetInstance<Common.ProductSettings>();
            var supportedLanguages = settings.SupportedLanguages.ToLanguageList();

            // Any non-empty value of AllowAllSupportedLanguages skips the translation check and
            // returns every supported language, with en-US added when it is missing.
            if (!string.IsNullOrEmpty(settings.AllowAllSupportedLanguages))
            {
                if (!supportedLanguages.Contains(DefaultCulture.Name))
                    supportedLanguages.Add(DefaultCulture.Name);

                return supportedLanguages;
            }

            // The About template label is the probe text, so only cultures that have a translation
            // of that label count here.
            var availableTranslations = env.IoC.GetInstance<Data.IDbEngine>().GetTranslations(KnownFunction.Template.About.Label.ToString());
            var availableLanguages = new List<string>();
            foreach (var t in availableTranslations)
            {
                if (supportedLanguages.Contains(t.Culture))
                    availableLanguages.Add(t.Culture);
            }

            // The result is never empty; when no supported culture has a translation, it holds
            // only en-US.
            if (availableLanguages.Count == 0)
                availableLanguages.Add(DefaultCulture.Name);
            return availableLanguages;
        }

        /// <summary>
        /// Matching uses the default string equality, which is case-sensitive, so "en-us" does not
        /// match "en-US".
        /// </summary>
        internal static bool IsLanguageAvailable(this IDtmServiceEnvironment env, string language)
        {
            try
            {
                // Any failure while reading settings or translations counts as "not available", so
                // the callers fall back to en-US.
                return env.GetAvailableLanguages().Contains(language);
            }
            catch
            {
                // env.IoC might not be initialized
                return false;
            }
        }
    }

    /// <summary>
    /// DeviceConnectionState is declared through an interface, so the concrete state type must be
    /// listed as known for DataContract serialization to handle it.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [System.Runtime.Serialization.KnownType(typeof(CommunicationManagement.DeviceConnectionState))]
    internal sealed class DtmStateInformation : IDtmStateInformation
    {
        [System.Runtime.Serialization.DataMember]
        public DtmInstanceId DtmInstanceId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public Guid DtmSystemTag { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool IsUserLevelObserver { get; set; }

        /// <summary>
        /// If zero - no GUI is opened. Otherwise something is opened.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int GuiLockLevel { get; set; }

        /// <summary>
        /// If zero - no GUI is locked because of input/output binding.
        /// GUI could be opened, Online and Diagnostic could be locked.
        /// Online and Diagnostics could be active. Dataset transactions could be open.
        /// Not zero - GUI is locked, because there is an interaction. This state overlaps GuiLockLevel.
        /// Online and Diagnostic could not be active. Dataset transactions could not be open.
        /// This flag is compatibility flag only. The final implemetation for FDT 1.3 is GuiLockLevel flag.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool IsGuiLocked { get; set; }

        [System.Runtime.Serialization.DataMember]
        public ZenbeFen.FdiDtm.DeviceModelManagement.Licensing.LicenseType LicenseType { get; set; }

        [System.Runtime.Serialization.DataMember]
        public ZenbeFen.FdiDtm.DatasetManagement.DatasetTransactionState DatasetTransactionState { get; set; }

        /// <summary>
        /// Interface-typed member; its runtime type has to be one registered through KnownType on
        /// the class.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public ZenbeFen.FdiDtm.CommunicationManagement.IDeviceConnectionState DeviceConnectionState { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool IsEditContextCommitting { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string DtmLanguage { get; set; }
    }
}
