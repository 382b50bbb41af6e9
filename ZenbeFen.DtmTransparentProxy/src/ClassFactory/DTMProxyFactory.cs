namespace ZenbeFen.DtmTransparentProxy.ClassFactory
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using ZenbeFen.DtmTransparentProxy.DynamicProxy;
    using Microsoft.Win32;

    /// <summary>
    /// Class factory of the DTM proxy
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public sealed class DTMProxyFactory : IClassFactory
    {
        #region --- Private constants ---
        ///<summary>
        ///Max. length for the progId (defined by Microsoft)
        ///</summary>
        private const int MaxProgIdLength = 39;

        /// <summary>
        /// Signature passed to 'CreateInstance' to set the runtime parameters.
        /// </summary>
        private const int DTMFactorySignature = 123;
        #endregion

        #region --- Private member variables ---

        // Initial section: Variables will be read from factory callback signature or reagistry only once!
        private string _ClassId;             // classId
        private string _ProgId;              // progId
        private string _RootPath;            // root path
        private string _supFDT12Supported;   // FdtOptionalInterfaces (semicolon separated list)
        private string _Type;                // 'f' for frame; 'c' for core
        private IDynamicProxyInterface _dtmTransparentProxy;   // dynamicly compiled dtm transparent proxy
        #endregion

        #region --- Public methods ---
        /// <summary>
        /// Creates an instance of this DTM proxy.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not Dispose objects multiple times")]
        public int CreateInstance(IntPtr pUnkn, ref Guid riid, ref IntPtr ppv)
        {
            // HResult value: 0x00000000 = S_OK; otherwise HRESULT
            ppv = IntPtr.Zero;
            
            int HResult;

            // A false return means no new parameters were read; the result of that first read is
            // returned only from the call that reads them, and that call creates no proxy.
            if (!this.setRuntimeParameters(pUnkn, riid, out HResult))
            {
                // Error handling
                HResult = this.checkRuntimeParameters();

                if (HResult == 0)
                {
                    // load compiled code
                    this._dtmTransparentProxy = DynamicProxyFactory.CreateTransparentDynamicProxy(this._supFDT12Supported);

                    // initialize compiled code
                    this._dtmTransparentProxy.Initialize();

                    try
                    {
                        this._dtmTransparentProxy.SetProxyFactoryInformation(this._ClassId,
                                                                             this._RootPath,
                                                                             this._supFDT12Supported);
                    }
                    catch (FormatException fe)
                    {
                        HResult = Marshal.GetHRForException(fe);
                    }

                    object interfaceToQueryOn = this._dtmTransparentProxy;

                    if (HResult == 0)
                    {
                        // GetIUnknownForObject adds a reference that is released after the
                        // QueryInterface, so ppv holds the only reference handed to the caller.
                        IntPtr ptr = Marshal.GetIUnknownForObject(interfaceToQueryOn);
                        HResult = Marshal.QueryInterface(ptr, ref riid, out ppv);
                        Marshal.Release(ptr); // DR 34445
                    }
                }
            }

            return HResult;
        }

        /// <summary>
        /// Locks a COM Server (an executable).
        /// </summary>
        public int LockServer([MarshalAs(UnmanagedType.Bool)] bool b)
        {
            // Not needed in the context of the DTMProxy
            return 0;
        }

        #endregion

        #region --- Private methods ---

        /// <summary>
        /// Sets the runtime parameters.
        /// </summary>
        /// <param name="factorySignature">Factory signature indicating whether DTM proxy or not</param>
        /// <param name="factoryClassId">Factory class Id</param>
        /// <param name="HResult">HRESULT</param>
        /// <returns>'true' when the parameters are read, otherwise 'false'</returns>
        private bool setRuntimeParameters(IntPtr factorySignature, Guid factoryClassId, out int HResult)
        {
            bool setParametersState = false;
            HResult = 0;
            // The signature arrives in the pUnkn pointer argument; reading runs only once per
            // factory, while _ClassId is still null.
            if ((factorySignature.ToInt32() == DTMFactorySignature) && (this._ClassId == null))
            {
                // Gives the uppercase, braced form used under the CLSID registry key.
                string classId = factoryClassId.ToString("B").ToUpper();
                try
                {
                    const string RegSubPathProg = "ProgId\\";
                    const string RegSubPathIdentification = "Identification";
                    string subKey = "CLSID\\" + classId + "\\" + RegSubPathProg;

                    // progId
                    using (RegistryKey k = Registry.ClassesRoot.OpenSubKey(subKey))
                    {
                        // A missing key or default value throws here, and the catch below leaves
                        // the ProgId unset; the check after it then reports the failure.
                        this._ProgId = k.GetValue("").ToString();
                    }

                    // rootPath
                    // The classId is unique.
                    subKey = "CLSID\\" + classId + "\\" + RegSubPathIdentification;
                    using (RegistryKey k = Registry.ClassesRoot.OpenSubKey(subKey))
                    {
                        this._RootPath = this.GetValueSafe(k, "RootPath");
                        this._supFDT12Supported = this.GetValueSafe(k, "FDT12Supported");
                    }
                    // Set last, so any earlier failure leaves _ClassId null and the check fails.
                    this._ClassId = classId;
                }
                catch
                {
                    // Don't handle this here!
                }

                HResult = this.checkRuntimeParameters();
                setParametersState = true;
            }
            return setParametersState;
        }

        /// <summary>
        /// Method reads the value of the registry key as string.
        /// </summary>
        /// <param name="registryKey">registry key</param>
        /// <param name="valueName">name of the value</param>
        /// <returns></returns>
        private string GetValueSafe(RegistryKey registryKey, string valueName)
        {
            string value = null;
            // Returns null when the value is missing or is not a string.
            object val = registryKey.GetValue(valueName);
            if (val != null)
            {
                value = val as string;
            }

            return value;
        }

        /// <summary>
        /// Checks the runtime parameters set to the DTM proxy
        /// </summary>
        private int checkRuntimeParameters()
        {
            // Both ProgId and class id must be non-empty, and the ProgId may be at most 39
            // characters; otherwise the HRESULT of InvalidComObjectException is returned.
            int HResult = 0;

            if (String.IsNullOrEmpty(this._ProgId) || String.IsNullOrEmpty(this._ClassId))
            {
                HResult = Marshal.GetHRForException(new InvalidComObjectException());
            }

            if (HResult == 0 && this._ProgId.Length > MaxProgIdLength)
            {
                HResult = Marshal.GetHRForException(new InvalidComObjectException());
            }
            return HResult;
        }
        #endregion
    }
}
