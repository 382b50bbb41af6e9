/*
 * Holds one Option row; OptionName becomes the dictionary key in GetOptions.
 */
using ZenbeFen.FdiDtm.ManagerData.Queries;

namespace ZenbeFen.FdiDtm.ManagerData.Queries
{
    internal sealed class DbOption
    {
        public string OptionName { get; set; }

        public string OptionValue { get; set; }
    }
}
