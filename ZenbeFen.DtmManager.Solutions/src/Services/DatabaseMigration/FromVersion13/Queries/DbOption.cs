/*
 * Holds one name and value pair from the option table, as GetOptions returns it.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbOption
    {
        public string OptionName { get; set; }

        public string OptionValue { get; set; }
    }
}
