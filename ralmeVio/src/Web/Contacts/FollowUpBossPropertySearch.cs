/*
 * Describes property search criteria with their JSON names: type, neighbourhood, city, state,
 * postal code and a price range.
 */
using Newtonsoft.Json;

namespace ralmeVio.Web.Contacts
{
    public class FollowUpBossPropertySearch
    {
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
        
        [JsonProperty(PropertyName = "neighborhood")]
        public string Neighborhood { get; set; }
        
        [JsonProperty(PropertyName = "city")]
        public string City { get; set; }
        
        [JsonProperty(PropertyName = "state")]
        public string State { get; set; }
        
        [JsonProperty(PropertyName = "code")]
        public string Zip { get; set; }

        /// <summary>
        /// The price bounds are held as text, so this class does no numeric conversion on them.
        /// </summary>
        [JsonProperty(PropertyName = "minPrice")]
        public string MinPrice { get; set; }

        [JsonProperty(PropertyName = "maxPrice")]
        public string MaxPrice { get; set; }
    }
}
