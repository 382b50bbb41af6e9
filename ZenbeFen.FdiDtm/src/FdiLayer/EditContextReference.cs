namespace ZenbeFen.FdiDtm.FdiLayer
{
    using System;
    using System.Runtime.Serialization;
    using Fdi.DeviceModelServices.Managed;

    /// <summary>
    /// Names an edit context of the device model services across the UI messages: its identifier and type.
    /// Two references are equal when both agree, so a reference rebuilt from a message finds its map entries.
    /// </summary>
    [DataContract]
    public sealed class EditContextReference : IEquatable<EditContextReference>
    {
        public static readonly EditContextReference OnlineParameters = new EditContextReference(EditContext.OnlineRoot.Id, EditContext.OnlineRoot.Type);

        public static readonly EditContextReference OfflineParameters = new EditContextReference(EditContext.OfflineRoot.Id, EditContext.OfflineRoot.Type);

        public EditContextReference(uint identifier, EditContextType editContextType)
        {
            Identifier = identifier;
            EditContextType = editContextType;
        }

        [DataMember]
        public uint Identifier { get; private set; }

        [DataMember]
        public EditContextType EditContextType { get; private set; }

        public bool Equals(EditContextReference other)
        {
            return !ReferenceEquals(other, null) && other.Identifier == Identifier && other.EditContextType == EditContextType;
        }

        public override bool Equals(object obj) => Equals(obj as EditContextReference);

        public override int GetHashCode() => (int)Identifier * 397 ^ (int)EditContextType;

        public static bool operator ==(EditContextReference left, EditContextReference right) => ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);

        public static bool operator !=(EditContextReference left, EditContextReference right) => !(left == right);

        public override string ToString() => $"{EditContextType}#{Identifier}";
    }
}
