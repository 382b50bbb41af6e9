/*
 * Result holding only log messages; the list starts empty so entries can be added right away.
 */
using System.Collections.Generic;

namespace ZenbeFen.iDtm.JsonTypes
{
    public sealed class JsonResultSetUipRuntimeDataPath : JsonResult
    {
        public List<LogMessage> messages;

        public JsonResultSetUipRuntimeDataPath()
        {
            messages = new List<LogMessage>();
        }
    }
}
