using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A lookup value (a town, a county, a zip, a heating type, ...). All kinds share the Aux table and are told
    /// apart by Type; the class of a kind (City, County, ...) reads and writes only the rows of its kind. A row
    /// with no SiteId (or MlsId) is shared by all sites; a town's parent is its county, a zip's its town.
    /// </summary>
    [Table(Name = "Aux")]
    public partial class Aux : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public AuxType Type { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string ShortName { get; set; }

        [Column]
        public int? ParentId { get; set; }

        [Column]
        public int? SiteId { get; set; }

        [Column]
        public int? MlsId { get; set; }

        /// <summary>
        /// The kind whose rows class T holds; null for Aux itself, which holds them all.
        /// </summary>
        static AuxType? KindOf(Type type)
        {
            AuxType kind;
            if (type != typeof(Aux) && Enum.TryParse(type.Name, out kind))
                return kind;
            return null;
        }

        static IEnumerable<T> Rows<T>() where T : Aux
        {
            AuxType? kind = KindOf(typeof(T));
            return Factory<calviNoDataContext>.GetTable<T>().Where(a => kind == null || a.Type == kind.Value);
        }

        static IEnumerable<T> ForSite<T>(IEnumerable<T> rows, int? siteId) where T : Aux
        {
            return siteId == null ? rows : rows.Where(a => a.SiteId == null || a.SiteId == siteId);
        }

        /// <summary>
        /// Keeps the rows whose name is in the comma-separated list of names a page allows; an empty list keeps all.
        /// </summary>
        static IEnumerable<T> Used<T>(IEnumerable<T> rows, string used) where T : Aux
        {
            if (string.IsNullOrEmpty(used))
                return rows;
            var names = used.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0).ToList();
            return rows.Where(a => names.Any(n => string.Equals(n, a.Name, StringComparison.OrdinalIgnoreCase)));
        }

        public static List<T> List<T>() where T : Aux
        {
            return Rows<T>().OrderBy(a => a.Name).ToList();
        }

        public static List<T> List<T>(Aux parent) where T : Aux
        {
            return List<T>(parent, null);
        }

        public static List<T> List<T>(int parentId) where T : Aux
        {
            return Rows<T>().Where(a => a.ParentId == parentId).OrderBy(a => a.Name).ToList();
        }

        public static List<T> List<T>(int parentId, int? siteId) where T : Aux
        {
            return ForSite(Rows<T>().Where(a => a.ParentId == parentId), siteId).OrderBy(a => a.Name).ToList();
        }

        public static List<T> List<T>(Aux parent, int? siteId) where T : Aux
        {
            var rows = Rows<T>();
            if (parent != null)
                rows = rows.Where(a => a.ParentId == parent.Id);
            return ForSite(rows, siteId).OrderBy(a => a.Name).ToList();
        }

        public static List<T> List<T>(Aux parent, int? siteId, int? mlsId) where T : Aux
        {
            return List<T>(parent, siteId).Where(a => mlsId == null || a.MlsId == null || a.MlsId == mlsId).ToList();
        }

        /// <summary>
        /// The rows of a site under a parent, limited to the names a page allows (used); pageId names the page.
        /// </summary>
        public static List<T> List<T>(Aux parent, int? siteId, string used, int pageId) where T : Aux
        {
            return Used(List<T>(parent, siteId), used).ToList();
        }

        public static List<T> List<T>(int parentId, int? siteId, string used, int pageId) where T : Aux
        {
            return Used(ForSite(List<T>(parentId), siteId), used).ToList();
        }

        /// <summary>
        /// The rows that belong to the site itself (not the shared ones).
        /// </summary>
        public static List<T> ListBySite<T>(int siteId) where T : Aux
        {
            return Rows<T>().Where(a => a.SiteId == siteId).OrderBy(a => a.Name).ToList();
        }

        /// <summary>
        /// The row of that name (case ignored), the site's own before a shared one.
        /// </summary>
        public static T GetEntityByName<T>(string name, int? siteId = null) where T : Aux
        {
            return ForSite(Rows<T>(), siteId)
                .Where(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(a => a.SiteId == null ? 1 : 0)
                .FirstOrDefault();
        }

        public static T GetEntityByName<T>(string name, AuxType type) where T : Aux
        {
            return Rows<T>().FirstOrDefault(a => a.Type == type && string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The row with that id, as an object of the class of its kind.
        /// </summary>
        public static Aux GetEntityById(int id)
        {
            var row = Factory<calviNoDataContext>.GetTable<Aux>().FirstOrDefault(a => a.Id == id);
            if (row == null)
                return null;
            Type type = typeof(Aux).Assembly.GetType(typeof(Aux).Namespace + "." + row.Type) ?? typeof(Aux);
            if (type == typeof(Aux) || !typeof(Aux).IsAssignableFrom(type))
                return row;
            var find = typeof(Aux).GetMethod("FindById", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).MakeGenericMethod(type);
            return (Aux)find.Invoke(null, new object[] { id });
        }

        static T FindById<T>(int id) where T : Aux
        {
            return Rows<T>().FirstOrDefault(a => a.Id == id);
        }

        /// <summary>
        /// Inserts a new row (of the kind of T) or writes the changes of a stored one.
        /// </summary>
        public static void SaveOrUpdateEntity<T>(T entity) where T : Aux
        {
            AuxType? kind = KindOf(typeof(T));
            if (kind != null)
                entity.Type = kind.Value;
            var table = Factory<calviNoDataContext>.GetTable<T>();
            if (!table.Contains(entity))
                table.InsertOnSubmit(entity);
            Factory<calviNoDataContext>.SubmitChanges();
        }

        public static void Delete<T>(T entity) where T : Aux
        {
            Factory<calviNoDataContext>.GetTable<T>().DeleteOnSubmit(entity);
            Factory<calviNoDataContext>.SubmitChanges();
        }

        /// <summary>
        /// The towns of the region (county) that other sites have and the site has not yet, by name.
        /// </summary>
        public static List<string> ListEligibleCityNames(string regionName, int siteId)
        {
            var regionIds = Rows<County>().Where(c => string.Equals(c.Name, regionName, StringComparison.OrdinalIgnoreCase)).Select(c => c.Id).ToList();
            var towns = Rows<City>().Where(c => c.ParentId.HasValue && regionIds.Contains(c.ParentId.Value)).ToList();
            var own = ForSite(towns, siteId).Select(c => c.Name).ToList();
            return towns.Select(c => c.Name).Where(n => !own.Contains(n, StringComparer.OrdinalIgnoreCase))
                .Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(n => n).ToList();
        }

        /// <summary>
        /// Adds a town of the region (county) to the site.
        /// </summary>
        public static void InsertCityForSite(string cityName, string regionName, int siteId)
        {
            var region = GetEntityByName<County>(regionName, siteId);
            SaveOrUpdateEntity(new City { Name = cityName, ParentId = region == null ? (int?)null : region.Id, SiteId = siteId });
        }

        /// <summary>
        /// The text a town (or other value) has in a friendly URL: lower case, spaces as dashes.
        /// </summary>
        static string SeoText(string name)
        {
            return (name ?? "").Trim().ToLowerInvariant().Replace(' ', '-');
        }

        static IEnumerable<Aux> OfKind(int auxType, int siteId)
        {
            return ForSite(Factory<calviNoDataContext>.GetTable<Aux>().Where(a => (int)a.Type == auxType), siteId)
                .Where(a => !string.IsNullOrEmpty(a.Name));
        }

        /// <summary>
        /// A regular expression alternative of the friendly texts of a kind's values, for the URL rewrite rules.
        /// </summary>
        public static string RewriteExpressionFromAux(int siteId, int auxType)
        {
            return string.Join("|", OfKind(auxType, siteId).Select(a => System.Text.RegularExpressions.Regex.Escape(SeoText(a.Name))).Distinct().ToArray());
        }

        /// <summary>
        /// Stored value to friendly URL text.
        /// </summary>
        public static Dictionary<string, string> RewriteDictionaryFromAux(int auxType, int siteId)
        {
            var result = new Dictionary<string, string>();
            foreach (var a in OfKind(auxType, siteId))
                if (!result.ContainsKey(a.Name))
                    result.Add(a.Name, SeoText(a.Name));
            return result;
        }

        /// <summary>
        /// Friendly URL text (lower case) to stored value.
        /// </summary>
        public static Dictionary<string, string> DecodeDictionaryFromAux(int auxType, int siteId)
        {
            var result = new Dictionary<string, string>();
            foreach (var a in OfKind(auxType, siteId))
                if (!result.ContainsKey(SeoText(a.Name)))
                    result.Add(SeoText(a.Name), a.Name);
            return result;
        }
    }
}
