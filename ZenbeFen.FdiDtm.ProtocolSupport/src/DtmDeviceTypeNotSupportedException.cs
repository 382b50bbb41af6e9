/*
 * Defines two exceptions whose messages are built each time Message is read, with their labels
 * passed through the given localizer. One reports a communication timeout. The other reports a
 * device that failed the identity check and lists each compared value from the device and from the
 * DTM.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using System;
    using System.Collections.Generic;
    using ZenbeFen.FdiDtm.Core;
    using ZenbeFen.FdiDtm.Core.Extensions;

    public class DtmCommunicationTimeoutException : Exception
    {
        private readonly ILocalizer _Localizer;

        public DtmCommunicationTimeoutException(ILocalizer localizer)
        {
            _Localizer = localizer;
        }

        public override string Message => "Communication timeout".Loc(_Localizer);
    }

    public class DtmDeviceTypeNotSupportedException : Exception
    {
        private readonly ILocalizer _Localizer;

        public DtmDeviceTypeNotSupportedException(IEnumerable<IdentCheckDetail> identCheckDetails, ILocalizer localizer)
        {
            _Localizer = localizer;
            IdentCheckDetails = identCheckDetails;
        }

        public IEnumerable<IdentCheckDetail> IdentCheckDetails { get; }

        public override string Message
        {
            get
            {
                // The opening error text does not go through the localizer. With no details, this
                // text alone is returned.
                var rd = "Error:\r\nThe DTM does not support the connected device.\r\n";
                var h = "{0}\r\n{1}:\r\n " + "Device".Loc(_Localizer) + ": {2}\r\n " + "DTM".Loc(_Localizer) + ": {3}";
                foreach (var item in IdentCheckDetails)
                {
                    // Each pass inserts the text built so far as {0}, so the details are appended
                    // in the order they are enumerated, each as a header line followed by the
                    // device and DTM values.
                    rd = string.Format(h, rd, item.IdentValueHeader, item.IdentValueDevice, item.IdentValueDtm);
                }

                return rd;
            }
        }
    }
}
