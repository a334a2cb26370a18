/*
 * Base for paged API responses. It holds the shared "_metadata" block plus a list that each
 * subclass maps to its own JSON key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ralmeVio.Web.Contacts
{
    public abstract class FollowUpBossList<T>
    {
        [JsonProperty(PropertyName = "_metadata")]
        public FollowUpBossMetadata Metadata { get; set; }

        public abstract List<T> Collection { get; set; }
    }
}
