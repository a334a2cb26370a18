/*
 * Contract for a contacts service that submits events, updates people, replaces or removes tags by
 * email, adds plain or HTML notes, and lists or finds users by email and name.
 */
using ralmeVio.Data;
using System.Collections.Generic;

namespace ralmeVio.Web.Contacts
{
    public interface IFollowUpBossService
    {
        void SubmitEvent(FollowUpBoss value);
        void UpdatePeople(FollowUpBoss value);
        void UpdateTags(string email, List<string> tags, List<string> tagsToRemove);
        void AddNote(FollowUpBoss value, string subject, string body, bool isHtml);
        List<FollowUpBossUser> GetUsers();
        FollowUpBossUser GetUser(string emailAddress, string name);
    }
}
