/*
 * Wraps a DtmReference as a serializable service parameter. The constructor demands a non-null
 * reference, and validity is left to that reference's own IsValid check.
 */
using ZenbeFen.DtmAdapter.BrinoLin.BasicDataTypes.AbstractTypes;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology.DtmAccessService
{
    [Serializable]
    class DtmInstance : ServiceParameter
    {
        private DtmReference _DtmReference;

        protected DtmInstance(DtmReference dtmReference)
            : base(false)
        {
            DbC.RequireParameterNotNull(this, dtmReference);
            _DtmReference = dtmReference;
        }

        public DtmReference DtmReference
        {
            get { return _DtmReference; }
        }

        /// <summary>
        /// Returns true only when a reference is present and reports itself valid, so a reference
        /// whose system tag is empty gives false.
        /// </summary>
        public bool IsValid()
        {
            bool result = false;
            if (_DtmReference != null && _DtmReference.IsValid())
            {
                result = true;
            }
            return result;
        }
    }
}
