/*
 * Holds one serializable identity comparison: a header naming the value, the value the DTM
 * expects, the value the device reported, and a match flag that stays null unless one is passed.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using System.Runtime.Serialization;

    [DataContract]
    public sealed class IdentCheckDetail
    {
        [DataMember]
        public string IdentValueHeader { get; set; }

        [DataMember]
        public string IdentValueDtm { get; set; }

        [DataMember]
        public string IdentValueDevice { get; set; }

        [DataMember]
        public bool? IsMatch { get; set; }

        public IdentCheckDetail(string identValueHeader, string identValueDtm, string identValueDevice, bool? isMatch = null)
        {
            IdentValueHeader = identValueHeader;
            IdentValueDtm = identValueDtm;
            IdentValueDevice = identValueDevice;
            IsMatch = isMatch;
        }
    }
}
