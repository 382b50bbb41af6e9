using System;
using System.Runtime.Serialization;
using Fdi.Frame;
using Fdi.Dtm;

namespace Fdi
{
    /// <summary>
    /// Provides progress information.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProgressInfo : FdiDataType<ProgressInfo>
    {
        #region  Data Members
        /// <summary>
        /// Gets or sets the progress as a percentage; The range value shall be between 0 and 100 inclusive. 
        /// </summary>
        [DataMember(IsRequired = true)]
        public int PercentComplete { get; set; }

        /// <summary>
        /// Gets or sets the message to be displayed. It may be null. 
        /// </summary>
        [DataMember(IsRequired = false)]      
        public string Message { get; set; }

        /// <summary>
        /// Optional custom data object. It may be null. 
        /// </summary>
        [DataMember(IsRequired = false)]      
        public object AsyncState { get; set; }
        #endregion

        #region ctor

        /// <summary>
        /// Construct an instance of ProgressInfo with only the percentComplete.
        /// </summary>
        /// <param name="percentComplete">The value to set for PercentComplete. The range
        /// of valid values is 0 to 100, inclusive.</param>
        public ProgressInfo( int percentComplete )
        {
            // The range 0 to 100 is not checked, so a value such as 150 is stored unchanged;
            // Message and AsyncState stay null.
            PercentComplete = percentComplete;
        }
        #endregion
    }
}
