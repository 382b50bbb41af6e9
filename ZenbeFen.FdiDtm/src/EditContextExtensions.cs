/*
 * Extension predicates that classify an EditContext by its Type, or as one of the two root
 * contexts by equality.
 */
using Fdi.DeviceModelServices.Managed;

namespace ZenbeFen.FdiDtm
{
    public static class EditContextExtensions
    {
        public static bool IsOffline(this EditContext editContext)
        {
            return editContext.Type == EditContextType.OfflineCache;
        }

        public static bool IsOnline(this EditContext editContext)
        { 
            return editContext.Type == EditContextType.Online; 
        }

        public static bool IsRoot(this EditContext editContext)
        {
            // Compares with ==, so the result depends on how EditContext defines equality for its
            // root instances.
            return editContext == EditContext.OnlineRoot || editContext == EditContext.OfflineRoot;
        }
    }
}
