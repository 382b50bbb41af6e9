/*
 * Holds the read-only startup data for a UIP. The constructor checks every argument before it sets
 * any property, including the DeviceModel and AccessControl of the device access. A failed check
 * therefore throws and leaves no partly built instance. The host properties must carry a
 * LocalClientDataPath entry whose value is not blank.
 */
using Fdi.DeviceAccess;
using Fdi.Frame;
using System.Linq;

namespace Fdi.Ui
{
    /// <summary>
    /// This is an immutable class that provides information regarding the UIP
    /// that is to be created.
    /// </summary>
    public sealed class UipStartupInfo
    {
        /// <summary>
        /// Key looked up in the host properties; the constructor rejects a list whose first entry
        /// with this key has a null, empty or whitespace value.
        /// </summary>
        internal const string LocalClientDataPathKey = "LocalClientDataPath";

        public UipStartupInfo(string uipHtmlOrAssemblyPath, string title, bool requiresModalUi, string systemLabel, IDeviceAccess deviceAccess, IUserSettings userSettings,
			FdiList<HostProperty> hostProperties, string fdiRuntimeIdentifier = ".NET Framework CLR4")
        {
            if (string.IsNullOrEmpty(uipHtmlOrAssemblyPath))
            {
                throw new System.ArgumentNullException(nameof(uipHtmlOrAssemblyPath));
            }

            if (deviceAccess == null)
            {
                throw new System.ArgumentNullException(nameof(deviceAccess));
            }

            if (userSettings == null)
            {
                throw new System.ArgumentNullException(nameof(userSettings));
            }
            // Checked only after deviceAccess itself is known to be non-null; the exception names
            // the property instead of a parameter.
            if (deviceAccess.DeviceModel == null)
            {
                throw new System.ArgumentNullException("DeviceModel");
            }

            if (deviceAccess.AccessControl == null)
            {
                throw new System.ArgumentNullException("AccessControl");
            }

			if(hostProperties == null)
			{
				throw new System.ArgumentNullException(nameof(hostProperties));
			}

			// Runs after the null check above, because AreHostPropertiesValid enumerates the list.
			if(!AreHostPropertiesValid(hostProperties))
			{
				throw new FdiInvalidArgumentsException($"{nameof(hostProperties)} does not contain valid {LocalClientDataPathKey}.");
			}

            if (string.IsNullOrEmpty(fdiRuntimeIdentifier))
            {
                throw new System.ArgumentNullException(nameof(fdiRuntimeIdentifier));
            }

			// Title and systemLabel are stored without any check and may be null.
			this.AssemblyPath = uipHtmlOrAssemblyPath;
            this.Title = title;
            this.RequiresModalUi = requiresModalUi;
            this.SystemLabel = systemLabel;
            this.DeviceAccess = deviceAccess;
            this.UserSettings = userSettings;
            this.HostProperties = hostProperties;
            this.FdiRuntimeIdentifier = fdiRuntimeIdentifier;
        }

        public string AssemblyPath { get; }

        public string Title { get; }

        public bool RequiresModalUi { get; }

        public string SystemLabel { get; }

        public IDeviceAccess DeviceAccess { get; }

        public IUserSettings UserSettings { get; }

        public FdiList<HostProperty> HostProperties { get; }

        public string FdiRuntimeIdentifier { get; }

        /// <summary>
        /// Any path not ending in ".dll" counts as HTML; the match is case-sensitive, so a path
        /// ending in ".DLL" also yields true here.
        /// </summary>
        public bool IsHtmlUip { get { return !AssemblyPath.EndsWith(".dll"); } }

		private bool AreHostPropertiesValid(FdiList<HostProperty> hostProperties)
		{
			// Only the first entry with the key is examined; if there is none, the
			// null-conditional yields null and the result is false.
			return !string.IsNullOrWhiteSpace(hostProperties.FirstOrDefault(x => x.Key == LocalClientDataPathKey)?.Value);
		}
	}
}
