/*
 * Defines the result shapes for adding, listing and removing device type packages. They all share
 * the empty JsonResult base, so a caller gets one type and casts it. The add and remove results
 * build empty lists in their constructors. Both list results leave header, messages and packages
 * null until they are set.
 */
using System.Collections.Generic;

namespace ZenbeFen.iDtm.JsonTypes
{
    /// <summary> This is the base class for all DtmJsonResults.
    /// Function call may return any DtmJsonResult instance, client code can cast it to real type.</summary>
    public abstract class JsonResult
    {
    }

    public sealed class JsonResultAdd : JsonResult
    {
        public List<LogMessage> messages;
        public List<JsonDeviceType> added;
        public List<JsonFailingDetails> failed;

        /// <summary>
        /// Starting with empty lists lets callers add messages, successes and failures without null
        /// checks.
        /// </summary>
        public JsonResultAdd()
        {
            messages = new List<LogMessage>();
            added = new List<JsonDeviceType>();
            failed = new List<JsonFailingDetails>();
        }

        /// <summary>
        /// One failed package: its identifying string, a numeric errorId and the error text.
        /// </summary>
        public class JsonFailingDetails
        {
            public string package;
            public int errorId;
            public string errorDetails;
        }
    }


    public sealed class JsonResultList : JsonResult
    {
        public string header;
        public List<LogMessage> messages;
        public List<JsonDeviceType> packages;
    }

    public sealed class JsonResultListDetailed : JsonResult
    {
        public string header;
        public List<LogMessage> messages;
        public List<JsonDeviceTypeDetailed> packages;
    }

    /// <summary>
    /// Unlike the other results, this class is not sealed.
    /// </summary>
    public class JsonResultRemove : JsonResult
    {
        public List<LogMessage> messages;
        public List<JsonResultRemoveSuccessDetails> removed;
        public List<JsonResultRemoveFailedDetails> failed;

        public JsonResultRemove()
        {
            messages = new List<LogMessage>();
            removed = new List<JsonResultRemoveSuccessDetails>();
            failed = new List<JsonResultRemoveFailedDetails>();
        }

        /// <summary>
        /// A removal is recorded by EddGuid alone; a failure also carries errorDetails and errorId.
        /// </summary>
        public class JsonResultRemoveSuccessDetails
        {
            public string EddGuid;
        }

        public class JsonResultRemoveFailedDetails
        {
            public string EddGuid;
            public string errorDetails;
            public int errorId;
        }
    }
}
