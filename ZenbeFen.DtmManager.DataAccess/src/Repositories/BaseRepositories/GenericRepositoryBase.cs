/*
 * Gives each table-backed repository one shared set of Dapper operations over a single table whose
 * name is fixed at construction: insert, insert-unless-present, replace, update, delete, lookup by
 * id or by predicate, and count. Add, Update, ForceReplace and the insert-unless-present lookup
 * pass the entity through the Mapping hook first. This lets a subclass change the object written
 * without overriding each method.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using ZenbeFen.DtmManager.Infrastructure.DataBase;
using ZenbeFen.DtmManager.Interfaces.DataBaseStructure;
using ZenbeFen.DtmManager.Interfaces.Repositories;
using Dapper;

namespace ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories
{
    public abstract class GenericRepositoryBase<TEntity> : RepositoryBase, IGenericRepository<TEntity>
        where TEntity : IIdAware
    {
        /// <summary>
        /// Table name put into every statement this class builds, and the name looked up in
        /// sqlite_sequence.
        /// </summary>
        private readonly string _TableName;

        protected GenericRepositoryBase(IDbConnection connection, IDbTransaction transaction, string tableName)
            : base(connection, transaction)
        {
            _TableName = tableName;
        }

        /// <summary>
        /// Default implementation of Insert
        /// </summary>
        public virtual long Add(TEntity item)
        {
            var mappedItem = Mapping(item);

            return Connection.Insert(_TableName, mappedItem);
        }

        /// <summary>
        /// Default implementation of InsertIfFieldsNotExists
        /// </summary>
        public virtual long InsertIfFieldsNotExists(TEntity item, out bool wasInserted)
        {
            return InsertIfFieldsNotExists(item, Enumerable.Empty<string>(), out wasInserted);
        }

        public long InsertIfFieldsNotExists(TEntity item, IEnumerable<string> ignoredFields, out bool wasInserted)
        {
            // Materialized once because the list is read twice: by the lookup and by the Any check
            // below.
            var ignoredFieldsList = ignoredFields.ToList();

            var mappedItem = Mapping(item);

            var itemId = Connection.FindByNotIdColumns(_TableName, mappedItem, ignoredFieldsList);

            // No row matched the compared columns, so the item is inserted and the caller gets
            // what Add returns.
            if (itemId == null)
            {
                wasInserted = true;
                return this.Add(item);
            }

            // When columns were left out of the lookup, the matched row may differ in them, so it
            // is rewritten with the item's values under the found id. This also changes Id on the
            // caller's object. Example: with one ignored column, a row equal in all other columns
            // is found and that column is overwritten.
            if (ignoredFieldsList.Any())
            {
                item.Id = (long) itemId;
                Update(item);
            }

            wasInserted = false;
            return (long) itemId;
        }

        public virtual void ForceReplace(TEntity item)
        {
            var mappedItem = Mapping(item);

            Connection.Replace(_TableName, mappedItem);
        }

        public virtual void Update(TEntity item)
        {
            var mappedItem = Mapping(item);

            Connection.Update(_TableName, mappedItem);
        }

        public void CleanUpTable()
        {
            // Removes every row of the table inside the current transaction; the table itself
            // remains.
            string sql = "DELETE FROM " + _TableName;

            Connection.Execute(sql, transaction: Transaction);

        }

        public virtual void Remove(TEntity item)
        {
            // The id column name comes from the entity instance, so the entity type decides which
            // column @ID is compared with.
            string sql = "DELETE FROM " + _TableName +
                            " WHERE " + item.GetIdColumnName() + "=@ID";

            Connection.Execute(sql, new { ID = item.Id }, Transaction);
        }

        public virtual long? GetLastCommittedItemId()
        {
            // sqlite_sequence holds the highest AUTOINCREMENT value SQLite has issued for each
            // table; a table with no entry yields null.
            string sql = "select seq from sqlite_sequence where name=@Name";

            return Connection.Query<long?>(sql, new { Name = _TableName }).SingleOrDefault();
        }

        public virtual TEntity GetLastCommittedItem()
        {
            var itemId = GetLastCommittedItemId();
            // The sequence keeps the highest id ever issued, so if that row has since been
            // deleted, FindById finds nothing and the default is returned.
            return itemId == null ? default(TEntity) : FindById(itemId.Value);
        }

        public virtual TEntity FindById(long id)
        {
            string sql = "SELECT * FROM " + _TableName +
                            " WHERE " + typeof(TEntity).GetIdColumnName() + "=@ID";

            // SingleOrDefault gives the default for no row and throws if more than one row has
            // that id.
            return Connection.Query<TEntity>(sql, new { ID = id }).SingleOrDefault();
        }

        public virtual IEnumerable<TEntity> Find(Expression<Func<TEntity, bool>> predicate)
        {
            // QueryGenerator turns the expression into SQL text plus a parameter object for this
            // table.
            QueryResult query = QueryGenerator.GetDynamicQuery(_TableName, predicate);

            return Connection.Query<TEntity>(query.Sql, query.Param);
        }

        public IEnumerable<TEntity> Find(Expression<Func<TEntity, bool>> predicate, int limit)
        {
            // Zero or negative limits are rejected; for example, limit 5 appends " LIMIT 5" to the
            // generated SQL.
            if (limit <= 0)
                throw new ArgumentException("invalid limit value");

            QueryResult query = QueryGenerator.GetDynamicQuery(_TableName, predicate);

            return Connection.Query<TEntity>(query.Sql + " LIMIT " + limit, query.Param);
        }

        public virtual IEnumerable<TEntity> GetAll()
        {
            string sql = "SELECT * FROM " + _TableName;

            return Connection.Query<TEntity>(sql);
        }

        /// <summary>
        /// Hook for the object written or compared by the insert, replace and update helpers; the
        /// default uses the entity itself. Being internal, it can only be overridden within this
        /// assembly.
        /// </summary>
        internal virtual object Mapping(TEntity item)
        {
            return item;
        }

        public int GetCount()
        {
            string sql = "SELECT COUNT(*) FROM " + _TableName;
            // COUNT(*) always returns exactly one row, so Single does not fail on an empty table;
            // it yields 0.
            return (int)Connection.Query<int>(sql).Single();
        }
    }
}
