/*
 * Reads an entity class's LINQ to SQL attributes once per type and keeps the result for the life
 * of the process. The constructor collects every [Column] property, the version columns, the first
 * primary key and each [Association]; a type without a primary key throws. ToXml and FromXml turn
 * a row into an XML element and back, using Format and Parse, which work in the invariant culture
 * and write binary values as base64. AssociationMapping resolves an association's storage field,
 * whether it is an EntitySet or an EntityRef, the related type, and the key properties on both
 * sides.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// What the store reads off an entity class's LINQ to SQL mapping attributes: its columns, its key and its
    /// associations, and how a row is written to and read from XML.
    /// </summary>
    internal class EntityMapping
    {
        /// <summary>
        /// Shared by all threads and guarded by the lock in For; entries are never removed.
        /// </summary>
        static readonly Dictionary<Type, EntityMapping> mappings = new Dictionary<Type, EntityMapping>();

        public Type Type;
        public string TableName;
        public List<PropertyInfo> Columns = new List<PropertyInfo>();
        public PropertyInfo Key;
        public bool KeyIsGenerated;
        public List<AssociationMapping> Associations = new List<AssociationMapping>();
        public List<PropertyInfo> Versions = new List<PropertyInfo>();

        public static EntityMapping For(Type type)
        {
            lock (mappings)
            {
                EntityMapping mapping;
                if (!mappings.TryGetValue(type, out mapping))
                {
                    mapping = new EntityMapping(type);
                    mappings[type] = mapping;
                }
                return mapping;
            }
        }

        EntityMapping(Type type)
        {
            Type = type;
            var table = (TableAttribute)type.GetCustomAttributes(typeof(TableAttribute), true).FirstOrDefault();
            // A name such as "dbo.Users" becomes "Users"; without a [Table] name the class name is
            // used.
            TableName = table != null && !string.IsNullOrEmpty(table.Name) ? table.Name.Replace("dbo.", "") : type.Name;
            // Non-public properties are included, so private mapped members count as columns and
            // associations too.
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var column = (ColumnAttribute)property.GetCustomAttributes(typeof(ColumnAttribute), true).FirstOrDefault();
                if (column != null)
                {
                    Columns.Add(property);
                    if (column.IsVersion)
                        Versions.Add(property);
                    // Only the first primary key column found becomes Key; any later one is kept
                    // as an ordinary column.
                    if (column.IsPrimaryKey && Key == null)
                    {
                        Key = property;
                        // A Guid key counts as generated even without IsDbGenerated.
                        KeyIsGenerated = column.IsDbGenerated || property.PropertyType == typeof(Guid);
                    }
                }
                var association = (AssociationAttribute)property.GetCustomAttributes(typeof(AssociationAttribute), true).FirstOrDefault();
                if (association != null)
                    Associations.Add(new AssociationMapping(type, property, association));
            }
            if (Key == null)
                throw new InvalidOperationException(type.FullName + " has no [Column(IsPrimaryKey = true)]");
        }

        public object KeyOf(object entity)
        {
            return Key.GetValue(entity, null);
        }

        public XElement ToXml(object entity)
        {
            var row = new XElement(TableName);
            foreach (var column in Columns)
            {
                object value = column.GetValue(entity, null);
                // A null column is left out of the row; on reading, that property keeps whatever
                // value the entity's constructor gave it.
                if (value == null)
                    continue;
                string text = Format(value);
                // Values longer than 80 characters, or containing '<', a newline or a double
                // quote, go into a child element; all others become attributes. For example, "abc"
                // gives Name="abc", and an 81-character text gives <Name>...</Name>.
                if (text.Length > 80 || text.IndexOfAny(new[] { '<', '\n', '"' }) >= 0)
                    row.Add(new XElement(column.Name, text));
                else
                    row.SetAttributeValue(column.Name, text);
            }
            return row;
        }

        public object FromXml(XElement row)
        {
            // Created through a non-public constructor if need be, since the nonPublic flag is
            // true.
            object entity = Activator.CreateInstance(Type, true);
            foreach (var column in Columns)
            {
                var attribute = row.Attribute(column.Name);
                var element = row.Element(column.Name);
                // When a column appears both as an attribute and as an element, the attribute
                // wins.
                string text = attribute != null ? attribute.Value : element != null ? element.Value : null;
                if (text != null)
                    column.SetValue(entity, Parse(text, column.PropertyType), null);
            }
            return entity;
        }

        static string Format(object value)
        {
            // Binary and byte[] are written as base64, DateTime in the round-trip "o" format, bool
            // as lowercase "true" or "false", and everything else through Convert.ToString in the
            // invariant culture.
            if (value is Binary)
                return Convert.ToBase64String(((Binary)value).ToArray());
            if (value is byte[])
                return Convert.ToBase64String((byte[])value);
            if (value is DateTime)
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            if (value is bool)
                return (bool)value ? "true" : "false";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static object Parse(string text, Type type)
        {
            // For a Nullable<int> column the target is int; for any non-nullable type it is the
            // type itself.
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string))
                return text;
            // Empty text gives null only for a Nullable<T> column; for a plain value type it goes
            // on to the parsers below.
            if (text.Length == 0 && target != type)
                return null;
            if (target == typeof(Binary))
                return new Binary(Convert.FromBase64String(text));
            if (target == typeof(byte[]))
                return Convert.FromBase64String(text);
            if (target == typeof(Guid))
                return new Guid(text);
            if (target == typeof(TimeSpan))
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            // RoundtripKind keeps the Kind that the "o" format wrote.
            if (target == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (target.IsEnum)
                return Enum.Parse(target, text, true);
            // Only "1" or "true" in any case gives true; any other text gives false.
            if (target == typeof(bool))
                return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// An [Association] property: an EntitySet of children or an EntityRef to the row its foreign key names.
    /// </summary>
    internal class AssociationMapping
    {
        public PropertyInfo Property;
        public FieldInfo Storage;
        public Type OtherType;
        public bool IsSet;
        public PropertyInfo ThisKey;
        public string OtherKeyName;

        public AssociationMapping(Type type, PropertyInfo property, AssociationAttribute association)
        {
            Property = property;
            Storage = type.GetField(association.Storage, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (Storage == null)
                throw new InvalidOperationException(type.FullName + "." + property.Name + ": no storage field " + association.Storage);
            // Any storage type other than EntitySet<> is treated as an EntityRef.
            IsSet = Storage.FieldType.IsGenericType && Storage.FieldType.GetGenericTypeDefinition() == typeof(EntitySet<>);
            // The first generic argument is the related type: Child in EntitySet<Child>, Parent in
            // EntityRef<Parent>.
            OtherType = Storage.FieldType.GetGenericArguments()[0];
            string thisKey = association.ThisKey;
            string otherKey = association.OtherKey;
            if (string.IsNullOrEmpty(thisKey))
                thisKey = EntityMapping.For(type).Key.Name;
            // Without an OtherKey, the related type's "Id" property is assumed.
            if (string.IsNullOrEmpty(otherKey))
                otherKey = "Id";
            ThisKey = type.GetProperty(thisKey, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            OtherKeyName = otherKey;
        }

        public PropertyInfo OtherKey
        {
            // Looked up again on every get; gives null when OtherType has no property of that
            // name.
            get { return OtherType.GetProperty(OtherKeyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); }
        }
    }
}
