using System;
using System.Runtime.Serialization;
using Fdi.DataTypes;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// Provides inner error information.
    /// </summary>
    [Serializable]
    [DataContract]
    public class InnerErrorInfo
    {
        #region  Data Members
        /// <summary>
        /// Gets or sets the symbolic id of the inner error. The symbolicId is a locale-independent string 
        /// that specifies an inner error value (see Table Inner Error Message). It may be null. 
        /// </summary>
        [DataMember(IsRequired = true)]
        public string SymbolicId { get; set; }

        /// <summary>
        /// Gets or sets a localized text giving additional information as a human readable text. E.g. information from a device. 
        /// It is localized according to the current locale settings by the FDI Host. It may be null. 
        /// </summary>
        [DataMember(IsRequired = true)]
        public LocalizedText ErrorText { get; set; }
        #endregion

        /// <summary>
        /// Constructs a <see cref="InnerErrorInfo"/> object.
        /// </summary>
        /// <param name="symbolicId">The symbolic id of the inner error.</param>
        /// <param name="errorText">A localized text giving additional information as a human readable text.</param>
        public InnerErrorInfo(string symbolicId, LocalizedText errorText)
        {
            // Either field may be null; the single-argument constructors below set the other one
            // to null explicitly.
            ErrorText = errorText;
            SymbolicId = symbolicId;
        }

        /// <summary>
        /// Constructs a <see cref="InnerErrorInfo"/> object.
        /// </summary>
        /// <param name="symbolicId">The symbolic id of the inner error.</param>
        public InnerErrorInfo(string symbolicId)
        {
            // SymbolicId alone gives a locale-independent error with no human readable text.
            ErrorText = null;
            SymbolicId = symbolicId;
        }

        /// <summary>
        /// Constructs a <see cref="InnerErrorInfo"/> object.
        /// </summary>
        /// <param name="errorText">A localized text giving additional information as a human readable text.</param>
        public InnerErrorInfo(LocalizedText errorText)
        {
            // Only the localized text is known, so SymbolicId stays null even though the data
            // member is marked required.
            ErrorText = errorText;
            SymbolicId = null;
        }
    }
}
