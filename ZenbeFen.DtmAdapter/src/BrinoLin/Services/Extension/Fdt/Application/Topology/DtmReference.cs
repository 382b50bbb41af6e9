/*
 * Identifies a DTM by its system tag as a serializable service parameter; the tag alone drives the
 * display text, the hash data and validity.
 */
using ZenbeFen.DtmAdapter.BrinoLin.BasicDataTypes.AbstractTypes;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using System;
using System.Collections;

namespace ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology
{
    [Serializable]
    class DtmReference : ServiceParameter
    {
        private readonly string _SystemTag;

        protected DtmReference(string systemTag)
            : base(true)
        {
            // Only null is rejected here; an empty tag is accepted and later makes IsValid return
            // false.
            DbC.Require(this, systemTag != null, "Value cannot be null");
            _SystemTag = systemTag;
        }

        public override string ToString()
        {
            return "DtmReference('" + _SystemTag + "')";
        }

        public string SystemTag
        {
            get { return _SystemTag; }
        }

        public bool IsValid()
        {
            bool result = true;
            // Because the constructor rejects null, this in practice fails only for an empty tag:
            // "" gives false and "T1" gives true.
            if ((SystemTag == null) || (SystemTag == string.Empty))
            {
                result = false;
            }
            return result;
        }

        protected override void OnGetHashData(ArrayList customHashFields)
        {
            customHashFields.Add(_SystemTag);
        }
    }
}
