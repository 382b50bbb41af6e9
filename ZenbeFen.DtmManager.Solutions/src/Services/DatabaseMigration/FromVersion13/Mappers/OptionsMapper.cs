/*
 * Copies stored option rows into Option.Columns records, carrying only the name and value, one
 * record per row in input order. SetOptions must come before Map, and GetOptions returns null
 * until Map has run.
 */
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries;
using System.Collections.Generic;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Mappers
{
    class OptionsMapper
    {
        private ICollection<DbOption> _DbOptions;

        private ICollection<Option.Columns> _Options;

        public void Map()
        {
            var options = new List<Option.Columns>();

            foreach (var option in _DbOptions)
            {
                // There is no deduplication by OptionName, so two rows with the same name produce
                // two records.
                var option_ = new Option.Columns
                {
                    OptionName = option.OptionName,
                    OptionValue = option.OptionValue
                };

                options.Add(option_);
            }

            _Options = options;
        }

        public void SetOptions(ICollection<DbOption> dbOptions)
        {
            _DbOptions = dbOptions;
        }

        public ICollection<Option.Columns> GetOptions()
        {
            return _Options;
        }
    }
}
