using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Hosting;
using System.Xml.Linq;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// A data context over the file store: each table is an XML file, [Context name]/[Table].xml, under the folder
    /// that the "DataStore" appSetting names (app-relative "~/..." on the web, else relative to the program's folder).
    /// A context is one session: it loads a table the first time the session asks for it, keeps what the session
    /// inserts, changes and removes, and writes it on SubmitChanges; a context dropped without SubmitChanges writes
    /// nothing.
    /// </summary>
    public abstract class DataContextBase : IDisposable
    {
        static readonly object fileLock = new object();
        static long lastVersion = DateTime.UtcNow.Ticks;
        static readonly Dictionary<string, KeyValuePair<DateTime, XDocument>> fileCache = new Dictionary<string, KeyValuePair<DateTime, XDocument>>();

        readonly Dictionary<Type, ITrackedTable> tables = new Dictionary<Type, ITrackedTable>();

        public static string StoreFolder
        {
            get
            {
                string location = ConfigurationManager.AppSettings["DataStore"] ?? "App_Data";
                if (location.StartsWith("~") && HostingEnvironment.IsHosted)
                    return HostingEnvironment.MapPath(location);
                return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, location.TrimStart('~', '/')));
            }
        }

        protected virtual string Folder
        {
            get { return Path.Combine(StoreFolder, GetType().Name); }
        }

        StoreConnection connection;

        /// <summary>
        /// The connection callers open to begin a transaction around the session's changes.
        /// </summary>
        public System.Data.Common.DbConnection Connection
        {
            get { return connection ?? (connection = new StoreConnection(this)); }
        }

        /// <summary>
        /// While set, SubmitChanges writes nothing: the transaction's Commit writes the changes, its Rollback drops them.
        /// </summary>
        public System.Data.Common.DbTransaction Transaction { get; set; }

        public EntityTable<T> GetTable<T>() where T : class
        {
            return (EntityTable<T>)Tracked(typeof(T));
        }

        internal ITrackedTable Tracked(Type type)
        {
            ITrackedTable table;
            if (!tables.TryGetValue(type, out table))
            {
                table = (ITrackedTable)Activator.CreateInstance(typeof(EntityTable<>).MakeGenericType(type), true);
                tables[type] = table;
                table.Load(this, Rows(type));
            }
            return table;
        }

        string FileOf(Type type)
        {
            return Path.Combine(Folder, EntityMapping.For(type).TableName + ".xml");
        }

        IEnumerable<XElement> Rows(Type type)
        {
            string file = FileOf(type);
            lock (fileLock)
            {
                if (!File.Exists(file))
                    return new XElement[0];
                DateTime written = File.GetLastWriteTimeUtc(file);
                KeyValuePair<DateTime, XDocument> cached;
                if (!fileCache.TryGetValue(file, out cached) || cached.Key != written)
                {
                    cached = new KeyValuePair<DateTime, XDocument>(written, XDocument.Load(file));
                    fileCache[file] = cached;
                }
                return cached.Value.Root.Elements().ToList();
            }
        }

        /// <summary>
        /// Gives a loaded entity its associations: its EntitySets are filled, and its EntityRefs found, from this
        /// session's tables when first read.
        /// </summary>
        internal void Attach(object entity)
        {
            foreach (var association in EntityMapping.For(entity.GetType()).Associations)
            {
                var a = association;
                if (a.IsSet)
                {
                    var set = a.Storage.GetValue(entity);
                    if (set == null)
                    {
                        set = Activator.CreateInstance(a.Storage.FieldType);
                        a.Storage.SetValue(entity, set);
                    }
                    if (!(bool)a.Storage.FieldType.GetProperty("HasLoadedOrAssignedValues").GetValue(set, null))
                        a.Storage.FieldType.GetMethod("SetSource").Invoke(set, new object[] { Related(a, entity, a.ThisKey, a.OtherKey) });
                }
                else
                {
                    a.Storage.SetValue(entity, Activator.CreateInstance(a.Storage.FieldType, Related(a, entity, a.ThisKey, a.OtherKey)));
                }
            }
        }

        object Related(AssociationMapping a, object entity, PropertyInfo thisKey, PropertyInfo otherKey)
        {
            var method = typeof(DataContextBase).GetMethod("RelatedRows", BindingFlags.Instance | BindingFlags.NonPublic).MakeGenericMethod(a.OtherType);
            return method.Invoke(this, new object[] { entity, thisKey, otherKey });
        }

        IEnumerable<T> RelatedRows<T>(object entity, PropertyInfo thisKey, PropertyInfo otherKey) where T : class
        {
            object key = thisKey.GetValue(entity, null);
            if (key == null)
                yield break;
            foreach (T row in GetTable<T>().Rows)
                if (key.Equals(otherKey.GetValue(row, null)))
                    yield return row;
        }

        /// <summary>
        /// Writes what this session inserted, changed and removed. New rows reached through an association of a
        /// tracked row are inserted too (not those the session removed); generated keys are assigned first, then the foreign keys of associated rows.
        /// Rows that other sessions wrote meanwhile are kept: the session's changes are applied row by row to the
        /// file as it is now. While a Transaction is set, this waits for its Commit. A row written gets a new row version in
        /// its version columns ([Column(IsVersion = true)]), as SQL Server's rowversion. A write drops what CacheUtil
        /// keeps.
        /// </summary>
        public void SubmitChanges()
        {
            if (Transaction != null)
                return;
            lock (fileLock)
            {
                bool found = true;
                while (found)
                {
                    found = false;
                    foreach (var table in tables.Values.ToList())
                        foreach (var entity in table.All.ToList())
                            foreach (var related in Reached(entity))
                            {
                                var other = Tracked(related.GetType());
                                if (!other.Contains(related) && !other.IsDeleted(related))
                                {
                                    other.Insert(related);
                                    found = true;
                                }
                            }
                }

                foreach (var table in tables.Values)
                    table.AssignKeys(RowsNow(table.Type));

                foreach (var table in tables.Values.ToList())
                    foreach (var entity in table.All.ToList())
                        SetForeignKeys(entity);

                foreach (var table in tables.Values.Where(t => t.HasChanges).ToList())
                {
                    var mapping = EntityMapping.For(table.Type);
                    string file = FileOf(table.Type);
                    var rows = RowsNow(table.Type).ToDictionary(r => KeyText(mapping, r));
                    var order = rows.Keys.ToList();
                    foreach (var key in table.RemovedKeys)
                    {
                        rows.Remove(key);
                        order.Remove(key);
                    }
                    foreach (var entity in table.Changed)
                    {
                        foreach (var version in mapping.Versions)
                            version.SetValue(entity, new Binary(BitConverter.GetBytes(++lastVersion).Reverse().ToArray()), null);
                        string key = Convert.ToString(mapping.KeyOf(entity), System.Globalization.CultureInfo.InvariantCulture);
                        if (!rows.ContainsKey(key))
                            order.Add(key);
                        rows[key] = mapping.ToXml(entity);
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    var document = new XDocument(new XElement(mapping.TableName + "s", order.Select(k => rows[k])));
                    document.Save(file);
                    fileCache.Remove(file);
                    table.Accept();
                    System.Web.HttpRuntime.Cache.Remove(CacheUtil.StoreWritten);
                }
            }
        }

        static string KeyText(EntityMapping mapping, XElement row)
        {
            var attribute = row.Attribute(mapping.Key.Name);
            var element = row.Element(mapping.Key.Name);
            return attribute != null ? attribute.Value : element != null ? element.Value : "";
        }

        List<XElement> RowsNow(Type type)
        {
            string file = FileOf(type);
            return File.Exists(file) ? XDocument.Load(file).Root.Elements().ToList() : new List<XElement>();
        }

        static IEnumerable<object> Reached(object entity)
        {
            foreach (var a in EntityMapping.For(entity.GetType()).Associations)
            {
                object storage = a.Storage.GetValue(entity);
                if (storage == null)
                    continue;
                if (a.IsSet)
                {
                    if ((bool)a.Storage.FieldType.GetProperty("HasLoadedOrAssignedValues").GetValue(storage, null))
                        foreach (var child in (IEnumerable)storage)
                            yield return child;
                }
                else if ((bool)a.Storage.FieldType.GetProperty("HasLoadedOrAssignedValue").GetValue(storage, null))
                {
                    var parent = a.Storage.FieldType.GetProperty("Entity").GetValue(storage, null);
                    if (parent != null)
                        yield return parent;
                }
            }
        }

        /// <summary>
        /// A foreign key follows its association when the key is still unset or the row it points to is new in
        /// this session (its key was only just assigned).
        /// </summary>
        void SetForeignKeys(object entity)
        {
            foreach (var a in EntityMapping.For(entity.GetType()).Associations)
            {
                object storage = a.Storage.GetValue(entity);
                if (storage == null)
                    continue;
                if (a.IsSet)
                {
                    if (!(bool)a.Storage.FieldType.GetProperty("HasLoadedOrAssignedValues").GetValue(storage, null))
                        continue;
                    object key = a.ThisKey.GetValue(entity, null);
                    foreach (var child in (IEnumerable)storage)
                        if (IsUnset(a.OtherKey.GetValue(child, null)) || Tracked(child.GetType()).IsNew(child) || Tracked(entity.GetType()).IsNew(entity))
                            a.OtherKey.SetValue(child, key, null);
                }
                else if ((bool)a.Storage.FieldType.GetProperty("HasLoadedOrAssignedValue").GetValue(storage, null))
                {
                    var parent = a.Storage.FieldType.GetProperty("Entity").GetValue(storage, null);
                    if (parent != null && (IsUnset(a.ThisKey.GetValue(entity, null)) || Tracked(parent.GetType()).IsNew(parent)))
                        a.ThisKey.SetValue(entity, a.OtherKey.GetValue(parent, null), null);
                }
            }
        }

        static bool IsUnset(object key)
        {
            return key == null || key.Equals(0) || key.Equals(0L) || key.Equals(Guid.Empty);
        }

        public void Dispose()
        {
            tables.Clear();
        }
    }
}
