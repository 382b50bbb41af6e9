using System;
using System.Threading;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.Infrastructure.LightInject;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;

namespace ZenbeFen.FdiDtm.Core
{
    /// <summary>
    /// The typical base class for providing <see cref="IDtmServiceEnvironment"/>.
    /// </summary>
    public abstract class DtmServiceEnvironment : IDtmServiceEnvironment
    {
        #region Constructor

        ///<summary>Constructor.</summary>
        ///<param name="ioc">Service container supplying the instance identifier and the localizer.</param>
        protected DtmServiceEnvironment(IServiceContainer ioc)
        {
            // ioc must not be null; it is read on the next lines.
            _IoC = ioc;
            // Resolved as Lazy, so the instance id and localizer are created only when first read.
            _InstanceId = ioc.GetInstance<Lazy<DtmInstanceId>>();
            _Localizer = ioc.GetInstance<Lazy<ILocalizer>>();
            _AsyncOperationCounter = 0;
            _DtmLanguage = null;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Readonly and kept after Release, so InstanceId still answers after the container is
        /// disposed.
        /// </summary>
        private readonly Lazy<DtmInstanceId> _InstanceId;
        private IServiceContainer _IoC;
        /// <summary>
        /// Set to null by Release, after which Localizer and the DtmLanguage setter throw
        /// NullReferenceException.
        /// </summary>
        private Lazy<ILocalizer> _Localizer;
        private int _AsyncOperationCounter;
        private string _DtmLanguage;

        #endregion

        #region Properties

        public DtmInstanceId InstanceId => _InstanceId.Value;
        public IServiceContainer IoC => _IoC;
        /// <summary>The localizer may be null if this DTM service is a slave.</summary>
        public ILocalizer Localizer => _Localizer.Value;

        #endregion

        #region Public interface

        /// <summary>
        /// DTM system tag GUID.
        /// </summary>
        public Guid DtmSystemTag { get; protected set; }

        /// <summary>
        /// DTM installation root folder.
        /// </summary>
        public string DtmRootPath { get; set; }

        /// <summary>
        /// DTM data dir.
        /// </summary>
        public string DtmDataPath { get; set; }

        /// <summary>
        /// Logger instance.
        /// </summary>
        public IDtmLogger Logger { get; set; }

        /// <summary>
        /// Operation manager instance or <c>null</c> if one is not created.
        /// </summary>
        public IDtmOperationController AsyncOperation { get; set; }

        /// <summary>
        /// Generates new unique identifier.
        /// </summary>
        public int NewAsyncOperationId()
        {
            // Atomic, so concurrent callers get distinct ids; the first id is 1, and 0 is left for
            // callers that have no environment.
            return Interlocked.Increment(ref _AsyncOperationCounter);
        }

        /// <summary>
        /// Releases memory.
        /// </summary>
        public virtual void Release()
        {
            // The container is disposed first, then the operation controller has its groups
            // cleared.
            _IoC?.Dispose();
            _IoC = null;
            AsyncOperation?.ClearExecutionGroups();
            AsyncOperation = null;
            _Localizer = null;
            // A NullLogger replaces the logger so callers that keep logging after Release do not
            // have to check for null.
            Logger = new NullLogger();
        }

        /// <summary>
        /// Current DTM language set by the FDI host.
        /// </summary>
        public string DtmLanguage
        {
            get => _DtmLanguage;
            set
            {
                _DtmLanguage = value;
                // The value is stored before the localizer is updated; when the localizer is null
                // the value is kept and the localizer update is skipped.
                Localizer?.SetLanguage(value);
            }
        }

        #endregion
    }
    /// <summary>
    /// Object that returns <see cref="LocalizedString"/> but localization is not actualized until the time of <see cref="ToString"/> invocation, which is in turn configured at the time of <see cref="LazyLocalizedString"/> instantiation, hence the 'lazy' prefix.
    /// </summary>
    /// <remarks>This lazy instance may be safely passed between threads before its <see cref="ToString"/> is invoked.</remarks>
    public class LazyLocalizedString
    {
        ///<summary>Constructor</summary>
        ///<param name="localizationFunc">Function producing the string from a localizer.</param>
        public LazyLocalizedString(Func<ILocalizer, string> localizationFunc)
        {
            // The function is kept, not called, so the text is built only when ToString or Loc
            // runs, with the localizer given then.
            LocalizationFunc = localizationFunc;
        }

        private Func<ILocalizer, string> LocalizationFunc { get; }

        /// <summary>
        /// Toolbox translated value using the NullLocalizer.
        /// </summary>
        /// <returns>Localized string or non-localized fallback string.</returns>
        public override string ToString()
        {
            // Always uses a NullLocalizer, so ToString gives only the text the function produces
            // without a real localizer.
            return LocalizationFunc(new NullLocalizer());
        }

        /// <summary>
        /// Toolbox translated value using the supplied localizer.
        /// </summary>
        /// <returns>Localized string or non-localized fallback string.</returns>
        public string Loc(ILocalizer localizer)
        {
            return LocalizationFunc(localizer);
        }
    }
}
