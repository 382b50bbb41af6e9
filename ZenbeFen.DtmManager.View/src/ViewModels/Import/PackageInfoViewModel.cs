/*
 * Holds one import package's display data and tracks how its conflicts get resolved. LoadPackage
 * fills the version, file name and first-device details. AddConflict sorts conflicts by type. A
 * critical conflict locks the package as failed. A fixable conflict is queued as a question, and
 * an unanswered one is put up for confirmation. A warning joins a list that skips duplicates. When
 * the user changes ResolveState, the change goes through ResolveStateChangedByUser to
 * AcceptManually or DenyManually, which store the answer on ConflictToConfirm. Code-driven changes
 * go through SetResolveState, so they raise only ResolveStateChanged, which the step view models
 * listen to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZenbeFen.DtmManager.Environment.CommonExtensions;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using ZenbeFen.DtmManager.Interfaces.Services;

namespace ZenbeFen.DtmManager.View.ViewModels.Import
{
    public class PackageInfoViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as Allow, so a package that never receives a conflict counts as allowed wherever
        /// ResolveState is counted.
        /// </summary>
        private TriState _ResolveState = TriState.Allow;
        
        private string _StateMessage;
        private string _Version;
        private string _Classification;
        private string _DeviceTypeCodeHex;
        private string _FileName;

        /// <summary>
        /// Holds every fixable conflict added, answered or not; GetAnswers hands back this same
        /// list, and LoadFixableConflictIfExist scans it for the first entry still Empty.
        /// </summary>
        private List<FixableConflict> _Questions = new List<FixableConflict>();
        private ImportState _ImportState;
        private bool _UserCanChangeState = true;
        private string _DeviceDetails;
        private string _VersionDetails;
        private bool _ManuallyAccepted;
        private bool _ManuallyDenied;
        private ResolveStateType _ResolveStateType;
        private ImportPackageImage _ImportPackageImage;
        /// <summary>
        /// True only while SetResolveState runs, letting the ResolveState setter tell code changes
        /// apart from user changes.
        /// </summary>
        private bool _ResolveStateInnerUpdate;
        private bool _ShowWarnings;

        public ObservableCollection<WarningConflict> Warnings { get; } = new ObservableCollection<WarningConflict>();

        public string PackagePath { get; }

        public PackageInfo PackageInfo { get; private set; }

        public FixableConflict ConflictToConfirm { get; set; }

        public string Version
        {
            get { return _Version; }
            private set { SetProperty(ref _Version, value); }
        }

        public string FileName
        {
            get { return _FileName; }
            private set { SetProperty(ref _FileName, value); }
        }

        public string Classification
        {
            get { return _Classification; }
            private set { SetProperty(ref _Classification, value); }
        }

        public string DeviceTypeCodeHex
        {
            get { return _DeviceTypeCodeHex; }
            private set { SetProperty(ref _DeviceTypeCodeHex, value); }
        }

        public string DeviceDetails
        {
            get { return _DeviceDetails; }
            set { SetProperty(ref _DeviceDetails, value); }
        }

        public string VersionDetails
        {
            get { return _VersionDetails; }
            set { SetProperty(ref _VersionDetails, value); }
        }

        public TriState ResolveState
        {
            get
            {
                return _ResolveState;
            }
            set
            {
                // An unchanged value raises no event at all; a user change raises
                // ResolveStateChangedByUser before ResolveStateChanged, an internal one only the
                // latter.
                if (!SetProperty(ref _ResolveState, value))
                {
                    return;
                }

                if (!_ResolveStateInnerUpdate)
                {
                    OnResolveStateChangedByUser(this);
                }

                OnResolveStateChanged(this);
            }
        }

        public event EventHandler<PackageInfoViewModel> ResolveStateChangedByUser;

        public ResolveStateType ResolveStateType
        {
            get { return _ResolveStateType; }
            set { SetProperty(ref _ResolveStateType, value); }
        }

        public ImportPackageImage ImportPackageImage
        {
            get { return _ImportPackageImage; }
            set { SetProperty(ref _ImportPackageImage, value); }
        }

        public ImportState ImportState
        {
            get { return _ImportState; }
            set { SetProperty(ref _ImportState, value); }
        }

        public string StateMessage
        {
            get { return _StateMessage; }
            set { SetProperty(ref _StateMessage, value); }
        }

        public bool UserCanChangeState
        {
            get { return _UserCanChangeState; }
            private set { SetProperty(ref _UserCanChangeState, value); }
        }

        public bool ManuallyAccepted
        {
            get { return _ManuallyAccepted; }
            set
            {
                // ManuallyAccepted and ManuallyDenied exclude each other: setting one true clears
                // the other, and the mutual calls stop because the cleared setter acts only on
                // true.
                if (!SetProperty(ref _ManuallyAccepted, value))
                {
                    return;
                }

                if (value)
                {
                    ManuallyDenied = false;
                }
            }
        }

        public bool ManuallyDenied
        {
            get { return _ManuallyDenied; }
            set
            {
                // Mirror of ManuallyAccepted: a true value forces ManuallyAccepted to false.
                if (!SetProperty(ref _ManuallyDenied, value))
                {
                    return;
                }

                if (value)
                {
                    ManuallyAccepted = false;
                }
            }
        }

        public bool ShowWarnings
        {
            get { return _ShowWarnings; }
            set { SetProperty(ref _ShowWarnings, value); }
        }

        public event EventHandler<PackageInfoViewModel> ResolveStateChanged;

        /// <summary>
        /// FileName comes from the path until LoadPackage replaces it; the instance listens to its
        /// own user event so a user-picked Allow or Deny runs AcceptManually or DenyManually.
        /// </summary>
        public PackageInfoViewModel(string packagePath)
        {
            PackagePath = packagePath;
            FileName = System.IO.Path.GetFileName(packagePath);
            ResolveStateChangedByUser += PackageInfoViewModel_ResolveStateChangedByUser;
        }

        private void PackageInfoViewModel_ResolveStateChangedByUser(object sender, PackageInfoViewModel e)
        {
            // A user change back to Empty matches neither branch and does nothing here.
            if(ResolveState == TriState.Allow)
            {
                AcceptManually();
            }
            else if(ResolveState == TriState.Deny)
            {
                DenyManually();
            }
        }

        public void LoadPackage(PackageInfo packageInfo)
        {
            // PackageInfo is stored even for failed states, but only Success or WithErrors fill
            // the display fields; for example Version "1.2" gives VersionDetails "v1.2", and a
            // missing catalog gives just "v".
            PackageInfo = packageInfo;
            if(packageInfo.PackageState != PackageState.Success && packageInfo.PackageState != PackageState.WithErrors)
            {
                return;
            }

            Version = PackageInfo.Catalog?.Version;
            FileName = PackageInfo.PackageFileName;
            VersionDetails = "v" + Version;
            LoadDevices();
        }

        private void LoadDevices()
        {
            // Only the first device of the package is shown; an empty device list leaves the
            // device fields unset.
            if(PackageInfo.Devices == null)
            {
                return;
            }

            ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet.DeviceType deviceType = PackageInfo.Devices.FirstOrDefault();
            if(deviceType != null)
            {
                LoadDevice(deviceType);
            }
        }

        private void LoadDevice(ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet.DeviceType deviceType)
        {
            Classification = deviceType.Classification;
            DeviceTypeCodeHex = deviceType.DeviceTypeCode.ToHexX4();
            // With DeviceTypeCodeHex "X" and Classification "Y" this gives "[X, Y]".
            DeviceDetails = "[" + DeviceTypeCodeHex + ", " + Classification + "]";
        }

        public void AddConflicts(IEnumerable<Conflict> conflicts)
        {
            foreach(var conflict in conflicts)
            {
                AddConflict(conflict);
            }
        }

        public void SetNoConflict()
        {
            ImportPackageImage = ImportPackageImage.Success;
        }

        public void AddConflict(Conflict conflict)
        {
            // After a critical conflict has made the package read-only, every later conflict is
            // dropped; conflicts of any other type are ignored too.
            if(!UserCanChangeState)
            {
                return;
            }

            if(conflict is CriticalConflict)
            {
                HandleConflict(conflict as CriticalConflict);
            }
            else if(conflict is FixableConflict)
            {
                HandleConflictIfNecessary(conflict as FixableConflict);
            }
            else if(conflict is WarningConflict)
            {
                HandleConflict(conflict as WarningConflict);
            }
        }

        /// <summary>
        /// Clears the pending question, locks the package, shows the details and sets Deny
        /// internally, so no user event fires but the steps still recount; warnings are hidden and
        /// the result becomes Failed.
        /// </summary>
        private void HandleConflict(CriticalConflict conflict)
        {
            MakeReadOnly();
            StateMessage = conflict.Details;
            SetResolveState(TriState.Deny);
            ShowWarnings = false;
            Complete(ImportPackageImage.Failed);
        }

        private void HandleConflictIfNecessary(FixableConflict conflict)
        {
            // Every fixable conflict is recorded for GetAnswers, but only one still Empty is
            // loaded into the view; each such call replaces ConflictToConfirm with the newest
            // unanswered one.
            _Questions.Add(conflict);
            if (conflict.ResolveState != TriState.Empty)
            {
                return;
            }

            LoadFixableConflict(conflict);
        }

        private void HandleConflict(WarningConflict conflict)
        {
            // Warnings are shown at once only when no question is pending; duplicates are detected
            // by Details, ignoring case.
            ShowWarningsIfNecessary();
            if(Warnings.All(x => string.Compare(x.Details, conflict.Details, StringComparison.OrdinalIgnoreCase) != 0))
            {
                Warnings.Add(conflict);
            }
        }


        private void MakeReadOnly()
        {
            ConflictToConfirm = null;
            UserCanChangeState = false;
        }

        private void LoadFixableConflict(FixableConflict fixableConflict)
        {
            // Resets ResolveState to Empty without a user event so the user must answer again.
            // Update conflicts ask to overwrite with no message, and other types ask to confirm
            // with the conflict's details. Only the flag opposite to the expected answer is
            // cleared.
            ConflictToConfirm = fixableConflict;
            ImportState = ImportState.Completed;
            ImportPackageImage = ImportPackageImage.Warning;
            SetResolveState(TriState.Empty);
            if(fixableConflict.FixableConflictType == FixableConflictType.Update)
            {
                ManuallyAccepted = false;
                ResolveStateType = ResolveStateType.Overwrite;
                StateMessage = null;
            }
            else
            {
                ManuallyDenied = false;
                ResolveStateType = ResolveStateType.Confirm;
                StateMessage = fixableConflict.Details;
            }
        }

        private void SetResolveState(TriState state)
        {
            // The flag must be reset after the assignment, or later real user changes would lose
            // their ResolveStateChangedByUser event.
            _ResolveStateInnerUpdate = true;
            ResolveState = state;
            _ResolveStateInnerUpdate = false;
        }

        public bool LoadWarningConflictIfExist()
        {
            // Returns false without warnings; otherwise it reports whether they are now shown,
            // which stays false while a question is still pending.
            if(Warnings.Count == 0)
            {
                return false;
            }

            ShowWarningsIfNecessary();
            return ShowWarnings;
        }

        private void ShowWarningsIfNecessary()
        {
            if(ResolveStateType != ResolveStateType.None)
            {
                return;
            }

            ImportPackageImage = ImportPackageImage.Warning;
            ShowWarnings = true;
        }

        public IEnumerable<FixableConflict> GetAnswers()
        {
            return _Questions;
        }

        public void CancelIfPossible()
        {
            // A package that already has a result (Completed with an image other than None) is
            // left as is; anything else is marked canceled and its answer cleared internally.
            if(ImportState == ImportState.Completed && ImportPackageImage != ImportPackageImage.None)
            {
                return;
            }

            ImportState = ImportState.Completed;
            ImportPackageImage = ImportPackageImage.Canceled;
            ResolveStateType = ResolveStateType.None;
            SetResolveState(TriState.Empty);

            ManuallyAccepted = false;
            ManuallyDenied = false;
        }

        public void AcceptManually()
        {
            // Needs ConflictToConfirm to be set, since its answer is written as Allow. If another
            // unanswered question exists it is loaded and the method stops there. Otherwise the
            // confirmation is cleared, warnings may be shown, and Complete derives the result from
            // ResolveState.
            ManuallyAccepted = true;
            ImportState = ImportState.None;
            ImportPackageImage = ImportPackageImage.Success;
            StateMessage = null;
            ConflictToConfirm.ResolveState = TriState.Allow;
            ResolveStateType = ResolveStateType.None;
            if(LoadFixableConflictIfExist())
            {
                return;
            }

            LoadWarningConflictIfExist();
            Complete();
        }

        private bool LoadFixableConflictIfExist()
        {
            FixableConflict conflict = _Questions.FirstOrDefault(x => x.ResolveState == TriState.Empty);
            if(conflict == null)
            {
                ConflictToConfirm = null;
                StateMessage = null;
            }
            else
            {
                LoadFixableConflict(conflict);
                return true;
            }

            return false;
        }

        public void DenyManually()
        {
            // Needs ConflictToConfirm to be set; the package fails at once and other unanswered
            // fixable conflicts are not visited, so they stay Empty.
            ManuallyDenied = true;
            ImportState = ImportState.Completed;
            ImportPackageImage = ImportPackageImage.Failed;
            ConflictToConfirm.ResolveState = TriState.Deny;
            ResolveStateType = ResolveStateType.None;
        }

        /// <summary>
        /// Ends any open question and clears both manual flags, whatever the result.
        /// </summary>
        public void Complete(ImportPackageImage result)
        {
            ImportState = ImportState.Completed;
            ImportPackageImage = result;
            ResolveStateType = ResolveStateType.None;
            ManuallyAccepted = false;
            ManuallyDenied = false;
        }

        public void Complete()
        {
            ImportState = ImportState.Completed;
            // With ResolveState still Empty only ImportState changes and the image stays as it
            // was.
            if(ResolveState == TriState.Allow)
            {
                Complete(ImportPackageImage.Success);
                return;
            }

            if(ResolveState == TriState.Deny)
            {
                Complete(ImportPackageImage.Failed);
            }
        }

        public void CompleteImport()
        {
            // Only sets the localized message; state and image are untouched.
            StateMessage = LocalizationHelper.L("Imported");
        }


        protected virtual void OnResolveStateChangedByUser(PackageInfoViewModel e)
        {
            // Both raisers are protected virtual so a subclass can hook in before or instead of
            // the event.
            ResolveStateChangedByUser?.Invoke(this, e);
        }

        protected virtual void OnResolveStateChanged(PackageInfoViewModel e)
        {
            ResolveStateChanged?.Invoke(this, e);
        }
    }
}
