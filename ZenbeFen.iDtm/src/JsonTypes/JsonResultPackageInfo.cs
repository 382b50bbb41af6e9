/*
 * Holds the result of a package-info request: a header, log messages, the package details and, on
 * failure, which package failed with an error id and details.
 */
using System.Collections.Generic;

namespace ZenbeFen.iDtm.JsonTypes
{
    public sealed class JsonResultPackageInfo : JsonResult
    {
        public string header;
        public List<LogMessage> messages;
        public JsonPackageInfo packageInfo;
        public JsonFailingDetails failed;

        public JsonResultPackageInfo()
        {
            // Messages starts empty rather than null, so entries can be added right away.
            messages = new List<LogMessage>();
        }

        public class JsonFailingDetails
        {
            public string package;
            public int errorId;
            public string errorDetails;
        }
    }
}
