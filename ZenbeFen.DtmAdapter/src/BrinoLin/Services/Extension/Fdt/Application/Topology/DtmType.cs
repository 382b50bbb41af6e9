/*
 * Holds a DTM information XML document as a serializable service parameter, stored as raw text and
 * used whole as the hash data.
 */
using ZenbeFen.DtmAdapter.BrinoLin.BasicDataTypes.AbstractTypes;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using System;
using System.Collections;

namespace ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology
{
    [Serializable]
    class DtmType : ServiceParameter
    {
        private string _FdtDtmInformation;

        protected DtmType(string dtmInformationXmlDocument)
            : base(true)
        {
            // The text is only checked for being non-empty; it is not parsed here, so malformed
            // XML is accepted.
            DbC.Require(this, dtmInformationXmlDocument != null && dtmInformationXmlDocument != String.Empty, "Value cannot be null or empty");
            _FdtDtmInformation = dtmInformationXmlDocument;
        }

        public string DtmInformationXmlDocument
        {
            get { return _FdtDtmInformation; }
        }

        /// <summary>
        /// The whole document string is the hash field, so even a whitespace difference gives
        /// different hash data.
        /// </summary>
        protected override void OnGetHashData(ArrayList customHashFields)
        {
            customHashFields.Add(_FdtDtmInformation);
        }
    }
}
