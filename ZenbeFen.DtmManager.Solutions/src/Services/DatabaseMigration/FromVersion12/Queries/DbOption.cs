/*
 * One stored option as a name and its value, both read as strings.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbOption
    {
        public string OptionName { get; set; }
        public string OptionValue { get; set; }
    }
}
