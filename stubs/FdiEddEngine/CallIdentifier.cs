// Stands in for the EDD engine's managed API (Fdi.DeviceModelServices.Managed, native C++/CLI):
// the identity of one asynchronous engine call, handed back with its outcome.
namespace Fdi.DeviceModelServices.Managed
{
    public class CallIdentifier
    {
        public CallIdentifier(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }

        public override string ToString() => Identifier;
    }
}
