/*
 * Response of the people search. GetPeoples deserializes into this type and reads Collection,
 * which is bound to "people".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ralmeVio.Web.Contacts
{
    public class FollowUpBossPersonList : FollowUpBossList<FollowUpBossPerson>
    {
        [JsonProperty(PropertyName = "people")]
        public override List<FollowUpBossPerson> Collection { get; set; }
    }
}
