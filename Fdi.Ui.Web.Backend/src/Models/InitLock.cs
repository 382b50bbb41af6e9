/*
 * Pairs a context string with the NodeSpecifier it applies to.
 */
using Fdi.DeviceAccess;

namespace Fdi.Ui.Web.Backend.Models
{
    public class InitLock
    {
        public string Context { get; set; }

        public NodeSpecifier NodeSpecifier { get; set; }
    }
}
