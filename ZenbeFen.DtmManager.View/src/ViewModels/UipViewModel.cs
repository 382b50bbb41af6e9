/*
 * Wraps one UipObject for display. Update copies its display name, version and restriction state
 * into properties that raise notifications. Detail strings read the object directly on each
 * access, and IsDetailsVisible holds UI expand state only.
 */
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using System;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    internal class UipViewModel : BaseViewModel
    {
        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value, nameof(Name)); }
        }

        public Version Version
        {
            get { return _Version; }
            set { SetProperty(ref _Version, value, nameof(Version)); }
        }
	    public bool IsRestricted
	    {
		    get { return _IsRestricted; }
		    set { SetProperty(ref _IsRestricted, value, nameof(IsRestricted)); }
	    }
		string _Name;
        Version _Version;
        bool _IsRestricted;

        /// <summary>
        /// A null Version gives just "v".
        /// </summary>
        public string VersionDetails => $"v{Version}";
        public string Style => $"{Uip.Style}";
        public string FdiVersionDetails => $"{Uip.FdiTechVersion}";
        public string Information => Uip.Information ?? "";
        public string RuntimeId => Uip.Runtime?.RuntimeName ?? "";
		/// <summary>
		/// Only the GUID is null-coalesced; Package itself is read without a check.
		/// </summary>
		public string PackageGuid => Uip.Package.PackageGuid ?? "";
		public UipObject Uip { get; private set; }

		public UipViewModel(UipObject uip)
        {
            Uip = uip;
            Update();
        }

        public void Update()
        {
            // The name is formed from the assembly name with ".uip" added.
            Name = $"{Uip.Assembly.AssemblyName}.uip";
            Version = Uip.Version;
	        // Only the date part of RestrictedValue is compared, so a restriction dated later
	        // today already counts as restricted.
	        IsRestricted = (Uip.IsRestricted && Uip.RestrictedValue.Date <= DateTime.Today);
        }

        private bool _IsDetailsVisible;
        public bool IsDetailsVisible
        {
            get { return _IsDetailsVisible; }
            set { SetProperty(ref _IsDetailsVisible, value, nameof(IsDetailsVisible)); }
        }
    }
}
