/*
 * Defines data-contract types for a choice offered when communication is slow. The arguments carry
 * a prompt text and a list of choices, each with text, help and a numeric value. The result
 * carries the selected value.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using System.Runtime.Serialization;
    using System.Collections.Generic;

    [DataContract]
    public class SlowCommunicationProtectorResult
    {
        /// <summary>
        /// Null when the constructor is given no value.
        /// </summary>
        [DataMember]
        public uint? Selected { get; set; }

        public SlowCommunicationProtectorResult(uint? selected = null)
        {
            Selected = selected;
        }
    }

    [DataContract]
    public class SlowCommunicationProtectorChoiceValue
    {
        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public string Help { get; set; }

        [DataMember]
        public uint Value { get; set; }
    }

    [DataContract]
    public class SlowCommunicationProtectorArguments
    {
        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public List<SlowCommunicationProtectorChoiceValue> Choices { get; set; }

        public SlowCommunicationProtectorArguments(string text, List<SlowCommunicationProtectorChoiceValue> choices)
        {
            Text = text;
            Choices = choices;
        }
    }
}
