using System;
using System.Runtime.InteropServices;

namespace ZenbeFen.DtmTransparentProxy
{
    /// <summary>
    /// This class holds information which is required for proper start-up.
    /// </summary>
    /// <remarks>
    /// All informaton in this class are expected to be read-only.
    /// This class has been introduce, because it is not required to map from
    /// a class to itself. (e.g. DTMTransparentProxy)
    /// A global hook-up of the object with is container which is castable.
    /// </remarks>
    [ComVisible(false)]
    public sealed class RuntimeConfiguration
    {
        /// <summary>
        /// Root path of DTM installation.
        /// </summary>
        public readonly string DtmRootPath;
        

        /// <summary>
        /// Class id handled by the proxy.
        /// </summary>
        public readonly Guid DTMProxyClassId;

        /// <summary>
        /// Passed unchanged to the dynamic proxy factory to choose the interfaces of communication
        /// channel wrappers.
        /// </summary>
        public readonly string DTMFDT12OptionalInterfaces;



        /// <summary>
        /// No argument is checked; a null path or interface list is stored as given.
        /// </summary>
        public RuntimeConfiguration( Guid proxyClassId, string rootPath, string supFDT12OptionalInterfaces )
        {
            DtmRootPath = rootPath;
            DTMFDT12OptionalInterfaces = supFDT12OptionalInterfaces;
            DTMProxyClassId = proxyClassId;

        }

    }


}
