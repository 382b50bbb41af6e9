using System;
using System.ComponentModel;

namespace Fdi.Ui
{
	/// <summary>
	/// This class is responsible for storing information relevant to the UID regarding user or client identification and 
	/// configuration.
	/// </summary>
	public sealed class UidSettings : INotifyPropertyChanged
	{
		/// <summary>
		/// Only Specialist is mutable and raises PropertyChanged; the other settings are fixed at
		/// construction.
		/// </summary>
		private bool _specialist;
		private readonly bool _isAccessRestricted;
		private readonly UidLayoutSettings _layoutSettings;
		private readonly bool _validateUidInput;

		/// <summary>
		/// Use the constructor to create and initialize an instance of this class.
		/// </summary>
		/// <param name="isSpecialist">
		/// True if the user accessing the UID is expert, otherwise false.  
		/// </param>
		/// <param name="layoutSettings">
		/// Represents settings relevant to the UID's look and feel. It must not be null.
		/// </param>
		/// <param name="isAccessRestricted">
		/// False if the user can manually (i.e modal opening using UIP actions) If false the uid system automatically redirects all methods that were used 
		/// to open UIP/FDI packages to use the 'Communication'/'Link to access device' facet.
		/// </param>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// 
		public UidSettings(bool isSpecialist, UidLayoutSettings layoutSettings, [System.Runtime.InteropServices.Optional]bool isAccessRestricted)
		{
			// LayoutSettings is never null after any constructor, so readers of it need no null
			// check.
			if(layoutSettings == null)
				throw new ArgumentNullException(nameof (layoutSettings));

			// Going through the property raises PropertyChanged, but no handler can be attached
			// yet during construction.
			Specialist = isSpecialist;
			_layoutSettings = layoutSettings;
			// The public constructors always turn input validation on; only the overload with
			// validateUidInput can turn it off.
			_validateUidInput = true;
			_isAccessRestricted = isAccessRestricted;
		}

		/// <summary>
		/// Use the constructor to create and initialize an instance of this class.
		/// </summary>
		/// <param name="isSpecialist">
		/// True if the user accessing the UID is expert, otherwise false.
		/// </param>
		/// <param name="layoutSettings">
		/// Represents settings relevant to the UID's look and feel. It must not be null.
		/// </param>
		/// <param name="gaugeColorEddType">
		/// The EDD type that determines Which EDD is used to color the device parameter indicators in the parameter and by-category (favorites) views.
		/// </param>
		/// <param name="isAccessRestricted">
		/// False if the user can manually (i.e modal opening using UIP actions) If false the uid system automatically redirects all methods that were used 
		/// to open UIP/FDI packages to use the 'Communication'/'Link to access device' facet.
		/// </param>
		/// <exception cref="System.ArgumentNullException"></exception>
		/// 
		public UidSettings(bool isSpecialist, UidLayoutSettings layoutSettings, [System.Runtime.InteropServices.Optional]bool isAccessRestricted, [System.Runtime.InteropServices.Optional]GaugeColorEddType gaugeColorEddType)
		{
			if (layoutSettings == null)
				throw new ArgumentNullException(nameof(layoutSettings));

			Specialist = isSpecialist;
			_layoutSettings = layoutSettings;
			_validateUidInput = true;
			_isAccessRestricted = isAccessRestricted;
			// Always true after the null check above; the gauge colour EDD type is written into
			// the shared layout settings object, so every holder of that object sees the change.
			if (_layoutSettings != null)
				_layoutSettings.EnumEddType = gaugeColorEddType;


		}

		/// <summary>
		/// Use the constructor to create and initialize an instance of this class. This constructor is for
		/// internal use only, not part of public API.
		/// </summary>
		/// <param name="isSpecialist">
		/// True if the user accessing the UID is expert, otherwise false.
		/// </param>
		/// <param name="layoutSettings">
		/// Represents settings relevant to the UID's look and feel. It must not be null.
		/// </param>
		/// <param name="validateUidInput">
		/// If true, the UID system will assume that the input UID is a valid UID.  If false the UID system will do no 
		/// validation of theh input UID. It should normally be set to true.
		/// </param>
		/// <param name="isAccessRestricted">
		/// False if the user can manually (i.e modal opening using UIP actions) If false the uid system automatically redirects all methods that were used 
		/// to open UIP/FDI packages to use the 'Communication'/'Link to access device' facet.
		/// </param>
		/// <exception cref="System.ArgumentNullException"></exception>
		public UidSettings(bool isSpecialist, UidLayoutSettings layoutSettings, bool validateUidInput, [System.Runtime.InteropServices.Optional] bool isAccessRestricted)
		{
			// Unlike the other overloads, this one leaves the layout settings' EDD type untouched.
			if (layoutSettings == null)
			{
				throw new ArgumentNullException(nameof(layoutSettings));
			}

			_isAccessRestricted = isAccessRestricted;
			Specialist = isSpecialist;
			_layoutSettings = layoutSettings;
			_validateUidInput = validateUidInput;
		}

		/// <summary>
		/// True if the user accessing the UID is expert, otherwise false.
		/// </summary>
		public bool Specialist
		{
			get { return _specialist; }
			set
			{
				_specialist = value;
				OnPropertyChanged(nameof(Specialist));
			}
		}

		/// <summary>
		/// Gets whether the input UID is validated.
		/// </summary>
		public bool ValidateUidInput
		{
			get { return _validateUidInput; }
		}

		/// <summary>
		/// Gets whether access to the UIP/FDI packages is restricted.
		/// </summary>
		public bool IsAccessRestricted
		{
			get { return _isAccessRestricted; }
		}

		/// <summary>
		/// <see cref="UidLayoutSettings"/>
		/// </summary>
		public UidLayoutSettings LayoutSettings
		{
			get { return _layoutSettings; }
		}

		/// <summary>
		/// Event handler for property changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			// Without a subscriber the change is stored silently.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
