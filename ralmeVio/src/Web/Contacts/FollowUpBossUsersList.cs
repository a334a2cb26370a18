/*
 * Users response page. GetUsers deserializes into this type and reads Collection, which is bound
 * to the JSON "users" array.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ralmeVio.Web.Contacts
{
    public class FollowUpBossUsersList : FollowUpBossList<FollowUpBossUser>
    {
        [JsonProperty(PropertyName = "users")]
        public override List<FollowUpBossUser> Collection { get; set; }
    }
}
