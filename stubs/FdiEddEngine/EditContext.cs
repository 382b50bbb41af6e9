// Stands in for the EDD engine's managed API (Fdi.DeviceModelServices.Managed, native C++/CLI):
// an edit context (a private copy of parameter values over the online or offline roots).
namespace Fdi.DeviceModelServices.Managed
{
    public enum EditContextType
    {
        Online = 0,
        OfflineCache = 1,
    }

    /// <summary>Identified by its id and type; the two roots have the fixed ids 1 (online) and 2 (offline).</summary>
    public sealed class EditContext
    {
        public static readonly EditContext OnlineRoot = new EditContext(1, EditContextType.Online);

        public static readonly EditContext OfflineRoot = new EditContext(2, EditContextType.OfflineCache);

        public EditContext(uint id, EditContextType type)
        {
            Id = id;
            Type = type;
        }

        public uint Id { get; }

        public EditContextType Type { get; }

        public override bool Equals(object obj) => obj is EditContext other && other.Id == Id && other.Type == Type;

        public override int GetHashCode() => (int)Id * 397 ^ (int)Type;

        public static bool operator ==(EditContext left, EditContext right) => Equals(left, right);

        public static bool operator !=(EditContext left, EditContext right) => !Equals(left, right);

        public override string ToString() => $"{Type}#{Id}";
    }
}
