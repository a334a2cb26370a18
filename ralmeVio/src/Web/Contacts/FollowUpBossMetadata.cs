/*
 * Holds the "_metadata" block of a list response: the collection name, plus the offset, limit and
 * total counts used for paging.
 */
using Newtonsoft.Json;

namespace ralmeVio.Web.Contacts
{
    public class FollowUpBossMetadata
    {
        [JsonProperty(PropertyName = "collection")]
        public string Collection { get; set; }

        [JsonProperty(PropertyName = "offset")]
        public int Offset { get; set; }

        [JsonProperty(PropertyName = "limit")]
        public int Limit { get; set; }

        [JsonProperty(PropertyName = "total")]
        public int Total { get; set; }
    }
}
