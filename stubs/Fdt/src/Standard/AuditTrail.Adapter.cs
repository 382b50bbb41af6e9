// Stands in for: FDT 2 .NET standard, Fdt.Frame.AuditTrail.ParameterChangeNotification (a parameter's value before and
// after a change, for the frame's audit trail), as the DTM adapter (001) writes it into FDT 1.2 audit trail events.
namespace Fdt.Frame.AuditTrail
{
    using System.Runtime.Serialization;

    [DataContract]
    public class ParameterChangeNotification : AuditTrailNotification
    {
        public ParameterChangeNotification(AuditTrailParameter beforeChange, AuditTrailParameter afterChange)
        {
            BeforeChange = beforeChange;
            AfterChange = afterChange;
        }

        [DataMember] public AuditTrailParameter BeforeChange { get; set; }
        [DataMember] public AuditTrailParameter AfterChange { get; set; }
    }

    /// <summary>A parameter's name and its value as displayed.</summary>
    [DataContract]
    public class AuditTrailParameter : FdtDatatype<AuditTrailParameter>
    {
        public AuditTrailParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        [DataMember] public string Name { get; set; }
        [DataMember] public string Value { get; set; }
    }
}
