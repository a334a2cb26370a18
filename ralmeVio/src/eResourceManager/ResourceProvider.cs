using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Web.Compilation;
using ralmeVio.DataCore;
using ralmeVio.eResourceManager.Data.Entities;
using ralmeVio.eResourceManager.DataContext;

namespace ralmeVio.eResourceManager
{
    /// <summary>
    /// One resource set (a ResourceType) of the StringResource rows, for the site SiteId names (set per request
    /// from the host's site alias). A key is looked up in the site's rows, then in those of every site (SiteId
    /// 0); in each, the culture's own text wins over its parent culture's and over the text for any culture.
    /// A key with no text is an error.
    /// </summary>
    public class ResourceProvider : IResourceProvider
    {
        private readonly string resourceType;

        public static int SiteId { get; set; }

        public ResourceProvider(string resourceType)
        {
            this.resourceType = resourceType;
        }

        public object GetObject(string resourceKey, CultureInfo culture)
        {
            var rows = Rows.Where(r => r.ResourceKey == resourceKey).ToList();
            var cultures = new List<string>();
            for (var c = culture ?? CultureInfo.CurrentUICulture; !string.IsNullOrEmpty(c.Name); c = c.Parent)
                cultures.Add(c.Name);
            cultures.Add("");
            foreach (int siteId in new[] { SiteId, 0 })
                foreach (var name in cultures)
                {
                    var row = rows.FirstOrDefault(r => r.SiteId == siteId && string.Equals(r.CultureCode ?? "", name, StringComparison.OrdinalIgnoreCase));
                    if (row != null)
                        return row.ResourceValue;
                }
            throw new KeyNotFoundException(string.Format("No resource {0}.{1} for culture '{2}'", resourceType, resourceKey, culture));
        }

        public IResourceReader ResourceReader
        {
            get
            {
                var values = new Hashtable();
                foreach (var row in Rows.Where(r => r.SiteId == SiteId || r.SiteId == 0).OrderBy(r => r.SiteId == SiteId ? 0 : 1))
                    if (!values.ContainsKey(row.ResourceKey))
                        values[row.ResourceKey] = row.ResourceValue;
                return new Reader(values);
            }
        }

        private IEnumerable<StringResource> Rows
        {
            get { return Factory<ResourceManagerDataContext>.GetTable<StringResource>().Where(r => r.ResourceType == resourceType); }
        }

        /// <summary>
        /// The texts of a resource set as ASP.NET reads them for implicit localization.
        /// </summary>
        private class Reader : IResourceReader
        {
            private readonly Hashtable values;

            public Reader(Hashtable values)
            {
                this.values = values;
            }

            public IDictionaryEnumerator GetEnumerator()
            {
                return values.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return values.GetEnumerator();
            }

            public void Close()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
