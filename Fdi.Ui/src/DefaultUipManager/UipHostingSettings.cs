using System.Collections.Generic;
using System.Reflection;
using System.Security;

namespace Fdi.Ui.DefaultUipManager
{
    /// <summary>
    /// Represents the settings required for the <see cref="UipHostManager" />.
    /// </summary>
    public class UipHostingSettings
    {
        /// <summary>
        /// Shared by every instance that is given no host applications, so it is built once and
        /// exposed only through a read-only interface.
        /// </summary>
        private static readonly IReadOnlyDictionary<ProcessorArchitecture, string> _defaultUipHostApplications;

        static UipHostingSettings()
        {
            // Keys are the processor architectures a UIP assembly can target; each maps to the
            // host executable that can load it.
            _defaultUipHostApplications = new Dictionary<ProcessorArchitecture, string>
            {
                { ProcessorArchitecture.MSIL, "Fdi.Ui.UipHost.MSIL.exe" },
                { ProcessorArchitecture.Amd64, "Fdi.Ui.UipHost.Amd64.exe" },
                { ProcessorArchitecture.X86, "Fdi.Ui.UipHost.X86.exe" }
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UipHostingSettings" /> class.
        /// This constructor allows to specify the architecture-specfic assembly for the UIP host.
        /// </summary>
        /// <param name="uipHostApplications">Applications to run a UIP using its processor architecture.</param>
        /// <param name="uipServiceHostFactory">The specific implementation of <see cref="IUipServiceHostFactory" />.</param>
        /// <param name="domain">The domain to run the UIP process under.</param>
        /// <param name="userName">The user name to run the UIP process under.</param>
        /// <param name="password">The password of the user (The SecureString must be read-only).</param>
        /// <param name="uipHostProcessConnectTimeoutInMs">The UIP host process connect timeout in ms.</param>
        /// <param name="uipHostApplicationUserModelId">User Model Id (Windows 8 or greater)</param>
        public UipHostingSettings(
            IReadOnlyDictionary<ProcessorArchitecture, string> uipHostApplications = null,
            IUipServiceHostFactory uipServiceHostFactory = null,
            string domain = null, string userName = null, SecureString password = null,
            uint uipHostProcessConnectTimeoutInMs = 45000,
            string uipHostApplicationUserModelId = "")
        {
            // A caller's map replaces the whole default map rather than merging with it, so it
            // must list every architecture it needs.
            UipHostApplications = uipHostApplications ?? _defaultUipHostApplications;
            // The qualified name reaches the factory type's singleton, since the bare name here
            // would bind to the property being assigned.
            UipServiceHostFactory = uipServiceHostFactory ?? Fdi.Ui.DefaultUipManager.UipServiceHostFactory.Instance;

            Domain = domain;
            UserName = userName;
            // Only a read-only SecureString is accepted, so the password kept here cannot be
            // changed later through another reference; null is allowed.
            if (password != null && !password.IsReadOnly())
            {
                throw new System.ArgumentException("Argument 'password' must be null or a read-only SecureString.");
            }
            Password = password;
            // The parameter is called a connect timeout but is stored as the initialize timeout;
            // the default is 45000 ms, so 45 seconds.
            UipHostProcessInitializeTimeoutInMs = uipHostProcessConnectTimeoutInMs;
            // An empty string is the default and is stored as given, not turned into null.
            UipHostApplicationUserModelId = uipHostApplicationUserModelId;
        }

        /// <summary>
        /// Gets the UIP applications to run a UIP using its processor architecture.
        /// </summary>
        public IReadOnlyDictionary<ProcessorArchitecture, string> UipHostApplications { get; }
        /// <summary>
        /// Gets the specific implementation of <see cref="IUipServiceHostFactory" />.
        /// </summary>
        public IUipServiceHostFactory UipServiceHostFactory { get; }

        /// <summary>
        /// Gets the domain to run the UIP process under.
        /// </summary>
        public string Domain { get; }

        /// <summary>
        /// Gets the user name to run the UIP process under.
        /// </summary>
        public string UserName { get; }

        /// <summary>
        /// Gets the password of the user. The <see cref="SecureString" /> is read-only.
        /// </summary>
        public SecureString Password { get; }
        /// <summary>
        /// Gets the user model ID.
        /// </summary>
        public string UipHostApplicationUserModelId { get; }

        /// <summary>
        /// Gets the UIP host process initialize timeout in ms.
        /// </summary>
        public uint UipHostProcessInitializeTimeoutInMs { get; }
    }
}
