/*
 * Builds two serializable event messages that carry DTM state. One is for initializing a function
 * and also holds the function instance, package information, options and header settings; the
 * other holds only the state. Both store the state under the interface type and declare the
 * concrete DtmStateInformation as a known type, so the serializer can read it back.
 */
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using EventMessage = Fdt.Dtm.DtmEventMessage;
using MessageKnownType = System.Runtime.Serialization.KnownTypeAttribute;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fdi;

namespace ZenbeFen.FdiDtm.FunctionManagement.Messages
{
    [DataContract]
    [MessageKnownType(typeof(DtmStateInformation))]
    internal sealed class DtmFunctionInitializeEventMessage : EventMessage
    {
        public DtmFunctionInitializeEventMessage(DtmStateInformation dtmStateInformation, DtmFunctionInstanceInfo dtmFunctionInstance,
            PackageInformation packageInformation, Dictionary<string, string> options,
            string headerSettings)
        {
            // The state and package arguments pass through CloneDataContract before being stored.
            // The instance, the options dictionary and the header string are kept as given, so if
            // the caller later changes that dictionary, the change shows in the message.
            this.DtmStateInformation = dtmStateInformation.CloneDataContract<DtmStateInformation>();
            this.DtmFunctionInstance = dtmFunctionInstance;
            PackageInformation = packageInformation.CloneDataContract<PackageInformation>();
            this.Options = options;
            this.HeaderSettings = headerSettings;
        }

        #region Data Members
        [DataMember]
        public IDtmStateInformation DtmStateInformation { get; private set; }

        [DataMember]
        public DtmFunctionInstanceInfo DtmFunctionInstance { get; private set; }

        [DataMember]
        public PackageInformation PackageInformation { get; private set; }

        [DataMember]
        public Dictionary<string, string> Options { get; private set; }

        [DataMember]
        public string HeaderSettings { get; private set; }
        #endregion Data Members
    }

    [DataContract]
    [MessageKnownType(typeof(DtmStateInformation))]
    internal sealed class DtmStateInformationEventMessage : EventMessage
    {
        public DtmStateInformationEventMessage(DtmStateInformation dtmStateInformation)
        {
            // Deserialization does not run this constructor, so a message that is read back holds
            // exactly the serialized state, without a further CloneDataContract call.
            this.DtmStateInformation = dtmStateInformation.CloneDataContract<DtmStateInformation>();
        }

        [DataMember]
        public IDtmStateInformation DtmStateInformation { get; private set; }
    }
}
