/*
 * Builds C# source for one empty interface whose name is the enum value and whose base list is
 * filtered from a semicolon-separated interface list. The constructor picks an allowed list and a
 * default list for the chosen enum value and stores the resulting base list. Code then fills that
 * base list into a template. For example, IFDT12Optional with "IDtm2; Foo;IDtmChannel" yields
 * "public interface IFDT12Optional : IDtm2, IDtmChannel {}". A null list uses the defaults instead
 * of filtering.
 */
namespace ZenbeFen.DtmTransparentProxy.DynamicProxy
{
    using System.Collections.Specialized;

    public class CodeOptInterfaces
    {
        #region --- Public Types ---
        public enum InterfaceName
        {
            IFDT12Optional,
            IFDT12ChannelOptional
        }
        #endregion

        #region --- private constants ---
        /// <summary>
        /// Replaced with the base list text, which is either empty or starts with ": ".
        /// </summary>
        private const string placeholder = "$(INTERFACES)";
        private const string placeholderName = "$(INTERFACE_NAME)";

        /// <summary>
        /// The Jigfdt.Fdt100 using lets bare names such as IDtm2 resolve when the text is compiled.
        /// </summary>
        private const string codeTemplate = @"
            using System;
            using Jigfdt.Fdt100;

            namespace ZenbeFen.DtmTransparentProxy
            {
                public interface $(INTERFACE_NAME) $(INTERFACES) {}
            }
        ";
        #endregion

        #region --- private/internal member ---
        private InterfaceName _interfaceName;
        private string _interfaceList;
        #endregion

        #region --- private read only member ---

        /// <summary>
        /// Used only when the supported-interfaces text is null; when text is given,
        /// IFDT12AllowedList filters it instead.
        /// </summary>
        private readonly string[] DefaultIFDT12Optional = new string[] {
            "IDtm2",
            "IDtmParameter",
            "IDtmActiveXInformation",
            "IFdtCommunicationEvents",
            "IDtmDocumentation",
            "IDtmInformation2",
            "IDtmOnlineParameter",
            "IDtmApplication",
            "IDtmChannel",
        };

        private readonly string[] IFDT12AllowedList = new string[] {
            "IDtm2",
            "IDtmParameter",
            "IDtmActiveXInformation",
            "IFdtCommunicationEvents",
            "IDtmDocumentation",
            "IDtmInformation2",
            "IDtmOnlineParameter",
            "IDtmApplication",
            "IDtmChannel",
        };

        /// <summary>
        /// Blank entries are skipped by buildInterfaceList, so a null list produces a channel
        /// interface with no base interfaces.
        /// </summary>
        private readonly string[] DefaultIFDT12ChannelOptional = new string[] {
            "",
        };

        private readonly string[] IFDT12ChannelAllowedList = new string[] {
            "IFdtChannelScan",
        };
        #endregion
        #region --- constructor ---
        public CodeOptInterfaces(InterfaceName interfaceName,
                                 string supportedInterfaces)
        {
            this._interfaceName = interfaceName;
            // Keeps the base list empty for any enum value not matched by the switch.
            this._interfaceList = string.Empty;

            switch (this._interfaceName)
            {
                case InterfaceName.IFDT12Optional:
                    this._interfaceList = GetSupportedInterfaces(supportedInterfaces,
                                                                 this.IFDT12AllowedList,
                                                                 this.DefaultIFDT12Optional);
                    break;
                case InterfaceName.IFDT12ChannelOptional:
                    this._interfaceList = GetSupportedInterfaces(supportedInterfaces,
                                                                 this.IFDT12ChannelAllowedList,
                                                                 this.DefaultIFDT12ChannelOptional);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region --- private methods ---
        private string GetSupportedInterfaces(string interfaceList,
                                              string[] allowedInterfaceList,
                                              string[] defaultInterfaceList)
        {
            StringCollection selectedInterfaces = new StringCollection();

            if (interfaceList == null)
            {
                selectedInterfaces.AddRange(defaultInterfaceList);
            }
            else
            {
                StringCollection allowedInterfaces = new StringCollection();

                allowedInterfaces.AddRange(allowedInterfaceList);
                // Split keeps empty segments, so "IDtm2;;IDtmChannel" produces an empty entry that
                // fails the allowed-list check and is dropped. Matching is case-sensitive, so
                // "idtm2" is dropped as well. An empty input string selects nothing at all.
                foreach (string interfaceNameInList in interfaceList.Split(';'))
                {
                    string interfaceName = interfaceNameInList.Trim();

                    if (allowedInterfaces.Contains(interfaceName))
                    {
                        selectedInterfaces.Add(interfaceName);
                    }
                }
            }

            return this.buildInterfaceList(selectedInterfaces);
        }

        private string buildInterfaceList(StringCollection interfaces)
        {
            string res = string.Empty;

            foreach (string intf in interfaces)
            {
                if (intf.Trim() != string.Empty)
                {
                    // The first entry is prefixed with ": " and later entries are joined with ",
                    // ", so ["IDtm2","IDtmChannel"] becomes ": IDtm2, IDtmChannel".
                    res = (res == string.Empty ? ": " : res + ", ") + intf.Trim();
                }
            }
            return res;
        }
        #endregion

        #region --- public properties ---
        public string Code
        {
            get
            {
                // The template is recomputed on each read from the fields set in the constructor.
                return codeTemplate.Replace(placeholder, this._interfaceList)
                                   .Replace(placeholderName, this._interfaceName.ToString());
            }
        }
        #endregion
    }
}
