/*
 * Extension methods on IDbConnection that run Dapper commands built by QueryGenerator from a table
 * name and a parameter object, plus typed queries that refuse result types not implementing
 * IQueryResult. Insert, Update and Replace pass the same object as both query source and
 * parameters, with no transaction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZenbeFen.DtmManager.Interfaces.DataBaseStructure;
using Dapper;

namespace ZenbeFen.DtmManager.Infrastructure.DataBase
{
    public static class DapperExtensions
    {
        public static long Insert(this IDbConnection cnn, string tableName, dynamic param)
        {
            SqlMapper.Execute(cnn, QueryGenerator.GetInsertQuery(tableName, param), param);
            // The id lookup is a second command run after the insert, with the same parameters; an
            // empty result makes the index below throw.
            var result = SqlMapper.Query<long>(cnn, QueryGenerator.GetLastInsertedRowIdQuery(tableName, param), param);

            return result.ToArray()[0];
        }

        public static void Update(this IDbConnection cnn, string tableName, dynamic param)
        {
            SqlMapper.Execute(cnn, QueryGenerator.GetUpdateQuery(tableName, param), param);
        }


        public static long? FindByNotIdColumns(this IDbConnection cnn, string tableName, dynamic param,IEnumerable<string> ignoredFields)
        {
            var result = (long?[])SqlMapper.Query<long?>(cnn, QueryGenerator.GetSelectForReplaceQuery(tableName, param, ignoredFields), param).ToArray();
            // No matching row yields null; otherwise the first row's value is returned, which may
            // itself be null.
            if (!result.Any())
            {
                return null;
            }

            return result.ToArray()[0];
        }

        public static void Replace(this IDbConnection cnn, string tableName, dynamic param)
        {
            SqlMapper.Execute(cnn, QueryGenerator.GetReplaceQuery(tableName, param), param);
        }

        private static bool IsGenericTypeIsQueryResult<T>()
        {
            // True for IQueryResult itself and for any type implementing it.
            return typeof(IQueryResult).IsAssignableFrom(typeof(T));
        }

        private static void ThrowIfGenericIsNotEntitySafe<T>()
        {
            if (!IsGenericTypeIsQueryResult<T>())
            {
                throw new DtmException("Invalid entity usage. Entity couldn't be used in query.");
            }
        }

        public static IEnumerable<T> QueryEntitySafe<T>(this IDbConnection cnn, string sql, object param = null, IDbTransaction transaction = null, bool buffered = true, int? commandTimeout = null, CommandType? commandType = null)
        {
            // The check runs before the query, so a wrong T throws DtmException without touching
            // the database.
            ThrowIfGenericIsNotEntitySafe<T>();
            return cnn.Query<T>(sql, param, transaction, buffered, commandTimeout, commandType);
        }

        public static IEnumerable<T> QueryEntitySafe<T>(this IDbConnection cnn, CommandDefinition command)
        {
            ThrowIfGenericIsNotEntitySafe<T>();
            return cnn.Query<T>(command);
        }
    }
}
