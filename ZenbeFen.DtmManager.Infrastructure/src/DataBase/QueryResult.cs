/*
 * Pairs an SQL text with its parameter object in a read-only tuple, so neither can be replaced
 * after construction.
 */
using System;

namespace ZenbeFen.DtmManager.Infrastructure.DataBase
{
    public class QueryResult
    {
        private readonly Tuple<string, object> _Result;

        public QueryResult(string sql, dynamic param)
        {
            _Result = new Tuple<string, object>(sql, param);
        }

        public string Sql { get { return _Result.Item1; } }
        public object Param { get { return _Result.Item2; } }
    }
}
