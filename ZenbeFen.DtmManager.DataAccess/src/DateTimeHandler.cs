/*
 * Dapper type handler that writes DateTime parameters as round-trip "o" strings and reads values
 * back by a direct cast, so a value that is not a DateTime throws InvalidCastException.
 */
using System;
using System.Data;
using Dapper;

namespace ZenbeFen.DtmManager.DataAccess
{
    internal class DateTimeHandler : SqlMapper.TypeHandler<DateTime>
    {
        public override void SetValue(IDbDataParameter parameter, DateTime value)
        {
            parameter.Value = value.ToString("o");
        }

        public override DateTime Parse(object value)
        {
            return (DateTime)value;
        }
    }
}
