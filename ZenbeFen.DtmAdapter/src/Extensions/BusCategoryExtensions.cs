/*
 * Compares two bus-category lists by count and membership, ignoring order.
 */
namespace ZenbeFen.DtmAdapter.Extensions
{
    public static class BusCategoryExtensions
    {
        internal static bool Equal(this Fdt.FdtList<Fdt.BusCategory> oldBusCategories,
            Fdt.FdtList<Fdt.BusCategory> newBusCategories)
        {
            bool result = oldBusCategories.Count == newBusCategories.Count;

            if (!result)
            {
                return false;
            }

            // Each old entry only has to appear somewhere in the new list, so duplicates are not
            // matched one-to-one: old [A, A] against new [A, B] has equal counts and finds A
            // twice, giving true.
            foreach (Fdt.BusCategory bc in oldBusCategories)
            {
                result = newBusCategories.Contains(bc);
                if (!result)
                {
                    break;
                }
            }

            return result;
        }
    }
}
