/*
 * Declares the shared contract for table repositories. Each one is bound to an entity type
 * constrained to IIdAware, and rows are found by long ids or by predicates. Derived repository
 * interfaces add table-specific calls on top.
 */
namespace ZenbeFen.DtmManager.Interfaces.Repositories
{
    using ZenbeFen.DtmManager.Interfaces.DataBaseStructure;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq.Expressions;

    public interface IGenericRepository<TEntity>
        where TEntity : IIdAware
    {
        long Add(TEntity item);

        /// <summary>
        /// Predicates arrive as expression trees rather than compiled delegates, so an
        /// implementation can inspect them; the second overload adds a limit.
        /// </summary>
        IEnumerable<TEntity> Find(Expression<Func<TEntity, bool>> predicate);

        IEnumerable<TEntity> Find(Expression<Func<TEntity, bool>> predicate, int limit);

        IEnumerable<TEntity> GetAll();

        /// <summary>
        /// The out flag reports whether a row went in, and the other overload names fields to leave
        /// out of the comparison.
        /// </summary>
        long InsertIfFieldsNotExists(TEntity item, out bool wasInserted);

        long InsertIfFieldsNotExists(TEntity item, IEnumerable<string> ignoredFields, out bool wasInserted);

        void ForceReplace(TEntity item);

        TEntity FindById(long id);

        TEntity GetLastCommittedItem();

        Nullable<long> GetLastCommittedItemId();

        void Remove(TEntity item);

        void Update(TEntity item);

        void CleanUpTable();

        int GetCount();
    }
}
