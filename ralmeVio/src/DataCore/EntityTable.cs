/*
 * Keeps one entity type's rows in memory with enough bookkeeping to tell a writer what to save.
 * Each row read from the file carries a snapshot of its XML text, inserted rows are marked, and
 * deleted file rows leave their key text behind. Callers work through the non-generic
 * ITrackedTable view: Load fills the table, AssignKeys keys new rows against the file's current
 * rows, Changed and RemovedKeys say what to write, and Accept makes the current state the new
 * baseline. Rows are told apart by reference throughout, never by the entities' own Equals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// A type-free view of a table, so code holding tables of many entity types can load, key,
    /// inspect and accept them alike; each member casts its object argument to the table's type.
    /// </summary>
    internal interface ITrackedTable
    {
        Type Type { get; }
        IEnumerable<object> All { get; }
        IEnumerable<object> Changed { get; }
        IEnumerable<string> RemovedKeys { get; }
        bool HasChanges { get; }
        bool Contains(object entity);
        bool IsNew(object entity);
        bool IsDeleted(object entity);
        void Insert(object entity);
        void Delete(object entity);
        void Load(DataContextBase context, IEnumerable<XElement> rows);
        void AssignKeys(List<XElement> rowsNow);
        void Accept();
    }

    /// <summary>
    /// One table of a session: the rows loaded from its file plus those inserted, less those removed. It is
    /// queried with LINQ (IQueryable over the rows in memory).
    /// </summary>
    public class EntityTable<T> : IQueryable<T>, ITrackedTable where T : class
    {
        readonly EntityMapping mapping = EntityMapping.For(typeof(T));
        readonly List<T> rows = new List<T>();
        /// <summary>
        /// Each entity read from the file or accepted, with its XML text at that time; Changed
        /// compares against this snapshot to find edited rows.
        /// </summary>
        readonly Dictionary<T, string> loaded = new Dictionary<T, string>(ReferenceComparer.Instance);
        /// <summary>
        /// Entities inserted since the last Accept; they have no snapshot in loaded until Accept
        /// adds one.
        /// </summary>
        readonly HashSet<T> inserted = new HashSet<T>(ReferenceComparer.Instance);
        /// <summary>
        /// Key texts of file rows deleted since the last Accept.
        /// </summary>
        readonly List<string> removed = new List<string>();
        /// <summary>
        /// Accept does not clear this set; InsertOnSubmit takes an entity out of it again.
        /// </summary>
        readonly HashSet<T> deleted = new HashSet<T>(ReferenceComparer.Instance);

        internal EntityTable()
        {
        }

        internal List<T> Rows
        {
            get { return rows; }
        }

        public void InsertOnSubmit(T entity)
        {
            deleted.Remove(entity);
            // A reference check, so inserting the same instance twice leaves one row, and
            // inserting a loaded row does not mark it new.
            if (!rows.Contains(entity, ReferenceComparer.Instance))
            {
                rows.Add(entity);
                inserted.Add(entity);
            }
        }

        public void DeleteOnSubmit(T entity)
        {
            if (entity == null)
                return;
            deleted.Add(entity);
            rows.Remove(entity);
            // An entity inserted in this session simply stops being new; only one that came from
            // the file records its key text.
            if (!inserted.Remove(entity) && loaded.Remove(entity))
                removed.Add(KeyText(entity));
        }

        string KeyText(object entity)
        {
            // Invariant culture gives the same key text whatever the thread culture.
            return Convert.ToString(mapping.KeyOf(entity), CultureInfo.InvariantCulture);
        }

        Type ITrackedTable.Type
        {
            get { return typeof(T); }
        }

        IEnumerable<object> ITrackedTable.All
        {
            get { return rows.Cast<object>(); }
        }

        IEnumerable<object> ITrackedTable.Changed
        {
            // Inserted rows short-circuit before the loaded lookup, where they have no entry;
            // other rows count as changed when their XML text now differs from the snapshot. The
            // list is built at once, so it does not follow later edits.
            get { return rows.Where(r => inserted.Contains(r) || loaded[r] != mapping.ToXml(r).ToString()).Cast<object>().ToList(); }
        }

        IEnumerable<string> ITrackedTable.RemovedKeys
        {
            get { return removed; }
        }

        bool ITrackedTable.HasChanges
        {
            get { return removed.Count > 0 || ((ITrackedTable)this).Changed.Any(); }
        }

        bool ITrackedTable.Contains(object entity)
        {
            return loaded.ContainsKey((T)entity) || inserted.Contains((T)entity);
        }

        bool ITrackedTable.IsNew(object entity)
        {
            return inserted.Contains((T)entity);
        }

        /// <summary>
        /// Deleted in this session: rows that still reach it through an association don't insert it again.
        /// </summary>
        bool ITrackedTable.IsDeleted(object entity)
        {
            return deleted.Contains((T)entity);
        }

        void ITrackedTable.Insert(object entity)
        {
            InsertOnSubmit((T)entity);
        }

        void ITrackedTable.Delete(object entity)
        {
            DeleteOnSubmit((T)entity);
        }

        void ITrackedTable.Load(DataContextBase context, IEnumerable<XElement> xml)
        {
            foreach (var row in xml)
            {
                var entity = (T)mapping.FromXml(row);
                rows.Add(entity);
                // The snapshot is taken from the mapped entity rather than the row as read, so
                // formatting in the file does not make an unedited row look changed.
                loaded[entity] = mapping.ToXml(entity).ToString();
            }
            // Attach runs only once every row of the file is in the table, and over all rows,
            // including any the table already held.
            foreach (var entity in rows)
                context.Attach(entity);
        }

        /// <summary>
        /// New rows get the next free key of the table as its file is now (generated int and long keys) or a new
        /// Guid.
        /// </summary>
        void ITrackedTable.AssignKeys(List<XElement> rowsNow)
        {
            if (!mapping.KeyIsGenerated)
                return;
            Type keyType = Nullable.GetUnderlyingType(mapping.Key.PropertyType) ?? mapping.Key.PropertyType;
            if (keyType == typeof(Guid))
            {
                // Only inserted rows still holding Guid.Empty get a new Guid; a key the caller set
                // stays.
                foreach (var entity in inserted.Where(e => Guid.Empty.Equals(mapping.KeyOf(e))))
                    mapping.Key.SetValue(entity, Guid.NewGuid(), null);
                return;
            }
            // The largest number among the file's keys (attribute or element of the key's name)
            // and this table's rows; text that is not a whole number counts as 0. Keys 3 and 7 in
            // the file and 5 in memory give next = 8.
            long next = rowsNow.Select(r => (string)r.Attribute(mapping.Key.Name) ?? (string)r.Element(mapping.Key.Name))
                .Concat(rows.Select(r => KeyText(r)))
                .Select(k => { long n; return long.TryParse(k, out n) ? n : 0; })
                .DefaultIfEmpty(0).Max() + 1;
            // New rows, in table order, with no key or key 0 get 8, 9 and so on, converted to the
            // key's own type.
            foreach (var entity in rows.Where(e => inserted.Contains(e)))
            {
                object key = mapping.KeyOf(entity);
                if (key == null || Convert.ToInt64(key) == 0)
                    mapping.Key.SetValue(entity, Convert.ChangeType(next++, keyType), null);
            }
        }

        void ITrackedTable.Accept()
        {
            // Snapshots are refreshed before inserted is cleared, so rows that were new have a
            // snapshot by the time Changed looks them up.
            foreach (var entity in rows)
                loaded[entity] = mapping.ToXml(entity).ToString();
            inserted.Clear();
            removed.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Enumerates a copy, so rows may be inserted or deleted while a caller loops.
            return rows.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        IQueryable<T> Queryable
        {
            // A fresh copy on each read, so a LINQ query sees the rows as they were when it was
            // built.
            get { return rows.ToList().AsQueryable(); }
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public Expression Expression
        {
            get { return Queryable.Expression; }
        }

        public IQueryProvider Provider
        {
            get { return Queryable.Provider; }
        }

        /// <summary>
        /// Identity comparison with the runtime hash, so entities that override Equals or change
        /// their key are still tracked as the same instance.
        /// </summary>
        sealed class ReferenceComparer : IEqualityComparer<T>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(T x, T y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(T obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
