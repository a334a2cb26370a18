/*
 * A LINQ to SQL entity for the Address table in calviNoDataContext, holding the parts of a postal
 * address and its latitude and longitude. GetStreet and GetFullAddress only build display text
 * from the stored parts and never change them. SaveOrUpdate passes the address on to the base
 * entity's Save.
 */
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A postal address (of an office, a person or a property) and its map position.
    /// </summary>
    [Table(Name = "Address")]
    public partial class Address : Entity<calviNoDataContext>, IIdentifier<int>
    {
        /// <summary>
        /// Generated by the database on insert, so a new object holds the int default until the
        /// database assigns it.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// Nullable, so an address can be stored with no category.
        /// </summary>
        [Column]
        public AddressType? AddressCategory { get; set; }

        [Column]
        public string StreetNumber { get; set; }

        [Column]
        public string StreetName { get; set; }

        [Column]
        public string City { get; set; }

        [Column]
        public string County { get; set; }

        [Column]
        public string StateOrProvince { get; set; }

        [Column]
        public string Zip { get; set; }

        /// <summary>
        /// Latitude and Longitude are nullable; null means no position is stored.
        /// </summary>
        [Column]
        public double? Latitude { get; set; }

        [Column]
        public double? Longitude { get; set; }

        // What the listing editor reads and writes.
        [Column] public bool? DisplayAddress { get; set; }
        [Column] public bool? UseLatLongForMapping { get; set; }
        [Column] public string StreetDirPrefix { get; set; }
        [Column] public string StreetDirSuffix { get; set; }
        [Column] public string StreetSuffix { get; set; }
        [Column] public string StreetAdditionalInfo { get; set; }
        [Column] public string UnitNumber { get; set; }
        [Column] public string Zip4 { get; set; }
        [Column] public string SecArea { get; set; }
        [Column] public string Zoning { get; set; }
        [Column] public string District { get; set; }
        [Column] public string Section { get; set; }
        [Column] public string CompassPoints { get; set; }

        /// <summary>
        /// The street part of the address, e.g. "12 Main St".
        /// </summary>
        public string GetStreet
        {
            // Trim removes the space left when one part is null or empty: no number with name
            // "Main St" gives "Main St".
            get { return string.Format("{0} {1}", StreetNumber, StreetName).Trim(); }
        }

        /// <summary>
        /// The address on one line, e.g. "12 Main St, Springfield, NY 11111".
        /// </summary>
        public string GetFullAddress
        {
            get
            {
                // Empty parts are dropped before joining, so no stray commas appear: with no city
                // this gives "12 Main St, NY 11111", and with every part empty it gives an empty
                // string.
                var parts = new[] { string.Format("{0} {1}", StreetNumber, StreetName).Trim(), City, string.Format("{0} {1}", StateOrProvince, Zip).Trim() };
                return string.Join(", ", parts.Where(p => !string.IsNullOrEmpty(p)));
            }
        }

        public static void SaveOrUpdate(Address address)
        {
            // A null address throws NullReferenceException here.
            address.Save();
        }
    }
}
