using System;

namespace Fdi
{
    /// <summary>
    /// Not covered in the STK.
    /// Minimalistic Id Generator to support serialization.
    /// </summary>
    [Serializable, System.Runtime.Serialization.DataContract]
    public class InvokeId:BaseId<InvokeId>
    {
        #region Constructor

        /// <summary>
        /// Each call yields a new Guid-based id for correlating an invocation.
        /// </summary>
        public InvokeId() { }

        #endregion
    }
}
