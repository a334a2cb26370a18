using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// Reads and writes entities through the current session of TContext.
    /// </summary>
    public static class Factory<TContext> where TContext : DataContextBase, new()
    {
        public static TContext Session
        {
            get { return SessionManager<TContext>.Instance.Session; }
        }

        public static EntityTable<T> GetTable<T>() where T : class
        {
            return Session.GetTable<T>();
        }

        public static T GetEntity<T, TKey>(TKey id) where T : class, IIdentifier<TKey>
        {
            return GetTable<T>().FirstOrDefault(e => e.Id.Equals(id));
        }

        /// <summary>
        /// A new entity that the next SubmitChanges inserts.
        /// </summary>
        public static T GetNewEntity<T, TKey>() where T : class, IIdentifier<TKey>, new()
        {
            var entity = new T();
            GetTable<T>().InsertOnSubmit(entity);
            return entity;
        }

        /// <summary>
        /// The stored entity, or a new one that nothing inserts unless it is saved or reached from a saved entity.
        /// </summary>
        public static T GetEntityOrNewNotForPersistence<T, TKey>(TKey id) where T : class, IIdentifier<TKey>, new()
        {
            return GetEntity<T, TKey>(id) ?? new T();
        }

        public static List<T> GetEntities<T>(Expression<Func<T, bool>> where) where T : class
        {
            var rows = GetTable<T>().AsQueryable();
            return (where == null ? rows : rows.Where(where)).ToList();
        }

        public static void Insert<T>(T entity) where T : class
        {
            GetTable<T>().InsertOnSubmit(entity);
        }

        public static void Remove<T>(T entity) where T : class
        {
            if (entity != null)
                Session.Tracked(entity.GetType()).Delete(entity);
        }

        public static void SubmitChanges()
        {
            Session.SubmitChanges();
        }
    }
}
