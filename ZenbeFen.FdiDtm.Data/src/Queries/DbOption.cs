/*
 * Name and value row that GetOptions turns into one dictionary entry.
 */
namespace ZenbeFen.FdiDtm.Data.Queries
{
    internal sealed class DbOption
    {
        public string OptionName { get; set; }
        public string OptionValue { get; set; }
    }
}
