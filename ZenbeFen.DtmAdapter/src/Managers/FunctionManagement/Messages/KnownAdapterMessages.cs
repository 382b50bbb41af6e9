/*
 * Builds, once on first use, the list of message types from this assembly, from the assembly
 * holding the embedded GUI messages and from KnownMessages.Types. Types that still have open
 * generic parameters are filtered out.
 */
using System;
using System.Linq;
using ZenbeFen.DtmAdapter.Managers.CommunicationManagement.Messages;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.DtmAdapter.Managers.DatasetManagement.Messages;
using Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages;

namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement.Messages
{
    internal static class KnownAdapterMessages
    {
        static KnownAdapterMessages()
        {
            var dtmMessages = KnownMessages.GetMessageTypes(typeof(KnownAdapterMessages).Assembly);
            var guiMessages = KnownMessages.GetMessageTypes(typeof(ZenbeFen.FdiDtm.FunctionManagement.Messages.EmbeddedWindowManagement.EmbeddedGuiFunctionIdentificationRequestMessage).Assembly);

            // Concat keeps duplicates, so a type reported by more than one source appears more
            // than once in the array.
            Types = dtmMessages.Concat (guiMessages).Concat(KnownMessages.Types).Where (t => !t.ContainsGenericParameters).ToArray ();
        }

        public static Type[] Types
        {
            get;
            private set;
        }
    }
}
