// Stands in for: the COM persistence interfaces of the FDT 1.2 interop (Jigfdt.COMInterop). The stream itself is
// mscorlib's System.Runtime.InteropServices.UCOMIStream (with STATSTG), which is not redefined here.
using System;
using System.Runtime.InteropServices;

namespace Jigfdt.COMInterop
{
    public interface UCOMIPersist
    {
        void GetClassID(out Guid pClassID);
    }

    public interface UCOMIPersistStreamInit
    {
        void GetClassID(out Guid pClassID);
        int IsDirty();
        void Load(UCOMIStream pStm);
        void Save(UCOMIStream pStm, bool fClearDirty);
        void GetSizeMax(out long pcbSize);
        void InitNew();
    }

    /// <summary>Error log a property bag reports read errors to (callers pass none).</summary>
    public interface UCOMIErrorLog
    {
    }

    public interface UCOMIPropertyBag
    {
        void Read(string pszPropName, out object pVar, UCOMIErrorLog pErrorLog);
        void Write(string pszPropName, ref object pVar);
    }

    public static class Constants
    {
        /// <summary>Flags of IStream.Stat: whether the element name is returned.</summary>
        public enum STATFLAG
        {
            STATFLAG_NONAME = 1,
        }
    }
}
