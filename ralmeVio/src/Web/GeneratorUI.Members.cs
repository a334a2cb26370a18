/*
 * Sets up CMS login accounts, site links and contact details for agents and offices attached to a
 * generated site. AddSiteUsers reads the site's DefaultOffices, IsAgentSite and AdminEditListings
 * settings. For a non-agent site it adds an office website entry for each listing office id. For
 * an agent site it adds an agent website entry and calls AddMembersToSite for each agent id.
 * AddMembersToSite finds or creates the member's user and saves its user-site, member-user and
 * member-site links, puts the user-site into group 13 with that group's default settings, and
 * copies designations, career biography, emails and phones from the current site.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using System.Web.Services;
using System.Xml.Serialization;
using RestSharp;

namespace ralmeVio.Web
{
    public partial class GeneratorUI : WebsitesAdminBase
    {

        /// <summary>
        /// Gives member memberId an account on site; currentSiteId, when given, is the site whose
        /// designations and contact details are copied to site. The user, link, group and
        /// designation steps run only when the member is not found already added; the contact copy
        /// at the end runs either way.
        /// </summary>
        protected void AddMembersToSite(Site site, int memberId, int? currentSiteId)
        {

            var mem = Data.Entities.Member.GetByMemberId(memberId);
            CMS.Data.Entities.User siteUser = null;
            bool isalreadyadded = false;

            // A member with no MLSKey is looked up by the user name "First.Last"; otherwise the
            // MLSKey is the user name, matching how UserName is set below.
            if (string.IsNullOrEmpty(mem.MLSKey)) 
                siteUser = CMS.Data.Entities.User.GetUserByUserName(string.Format("{0}.{1}", mem.Person.FirstName, mem.Person.LastName), string.Empty);
            else
                siteUser = CMS.Data.Entities.User.GetUserByUserName(mem.MLSKey, string.Empty);
           

            if (siteUser != null)
            {

                // Checks every site the user already belongs to, not only the target site, so a
                // match on any of them skips the provisioning block below.
                foreach (UserSite us in siteUser.UserSites)
                {

                    string selectedvalue = string.Empty;
                    // A DefaultOffices value such as "(Id@In@12,34)" is stripped to "12,34" and
                    // split, so an OfficeId of 34 counts as already added; the "(Id@Equal@" form
                    // reduces to a single id the same way.
                    Setting defofficesnew = us.Site.Settings.FirstOrDefault(sss => sss.Key == "DefaultOffices");
                    if (defofficesnew != null)
                    {
                        selectedvalue = defofficesnew.Value.Replace("(Id@In@", "");
                        selectedvalue = selectedvalue.Replace("(Id@Equal@", "");
                        selectedvalue = selectedvalue.Replace(")", "");

                        if (selectedvalue.Split(",".ToCharArray()).Contains(OfficeId.ToString()))
                        {
                            isalreadyadded = true;
                        }
                    }//defofficesnew != null

                }
            }
            else
            {
                // No user matched the name, so a new entity is built; its Id stays 0 until
                // SaveUserForGenerator runs.
                siteUser = new CMS.Data.Entities.User();

            }




            if (!isalreadyadded)
            {

                siteUser.FirstName = mem.Person.FirstName;
                siteUser.LastName = mem.Person.LastName;

                if (string.IsNullOrEmpty(mem.MLSKey)) siteUser.UserName = string.Format("{0}.{1}", mem.Person.FirstName, mem.Person.LastName);
                else siteUser.UserName = string.Format("{0}", mem.MLSKey.ToString().Trim());

                // Only a user that has not yet been saved gets the initial "First.Last" password;
                // an existing user keeps theirs.
                if (siteUser.Id == 0) siteUser.Password = string.Format("{0}.{1}", mem.Person.FirstName, mem.Person.LastName);

                string email = string.Empty;
                // The first address of type Email or Personal is used; with no contact person or
                // no such address, the user's Email becomes an empty string.
                if (mem.ContactablePersonForSite_OrSiteIdZero(site.Id) != null)
                {
                    if (mem.ContactablePersonForSite_OrSiteIdZero(site.Id).PersonEmails.Count > 0)
                        email = mem.ContactablePersonForSite_OrSiteIdZero(site.Id).PersonEmails.Where(pe => pe.Email.EmailType == EmailType.Email || pe.Email.EmailType == EmailType.Personal).FirstOrDefault()?.Email.EmailAddres ?? email;
                }

                siteUser.Email = email;
                // These timestamps and the active and approved flags are reset to now on every
                // pass, including for an existing user.
                siteUser.InsertTimeStamp = DateTime.Now;
                siteUser.UpdateTimeStamp = DateTime.Now;
                siteUser.FailedPasswordAnswerAttemptWindowStart = DateTime.Now;
                siteUser.FailedPasswordAttemptWindowStart = DateTime.Now;
                siteUser.LastLockoutDate = DateTime.Now;
                siteUser.LastLogin = DateTime.Now;
                siteUser.LastPasswordChangedDate = DateTime.Now;
                siteUser.IsActive = true;
                siteUser.IsApproved = true;

                CMS.Data.Entities.User.SaveUserForGenerator(siteUser);

                // A zero Id after saving means no user record exists to link, so no links, groups
                // or designations are written.
                if (siteUser.Id != 0)
                {
                    // An existing link for this user and site is reused, so repeated runs do not
                    // create a second user-site row.
                    UserSite userSite = CMS.Data.Entities.UserSite.GetUserSiteByUserId(siteUser.Id, site.Id);

                    if (userSite == null)
                    {
                        userSite = new UserSite();
                        userSite.SiteId = site.Id;
                        userSite.User = siteUser;
                        userSite.LastLogin = DateTime.Now;
                        userSite.IsActiveUser = true;
                    }
                    UserSite us = userSite;

                    us.Save();

                    // Existing member-user and member-site rows for this member and site are
                    // updated in place; otherwise new ones are saved.
                    MemberUser mu = MemberUser.GetByMemberId(memberId, site.Id) ?? new MemberUser();

                    mu.UserId = us.Id;
                    mu.SiteId = site.Id;
                    mu.MemberId = mem.Id;

                    MemberUser.SaveMemberUserForGenerator(mu);

                    // memSite is saved here so that its Id is set before designations are copied
                    // onto it further down.
                    MemberSite memSite = MemberSite.GetByMemberIdSiteId(memberId, site.Id) ?? new MemberSite();

                    memSite.MemberId = mem.Id;
                    memSite.ShowOnAgentDirectory = true;
                    memSite.SiteId = site.Id;

                    MemberSite.SaveMemberSiteForGenerator(memSite);

                    int requiredgrpid = 13;
                    ralmeVio.CMS.Data.Entities.Group grp = Factory<DataCMSDataContext>.GetEntity<ralmeVio.CMS.Data.Entities.Group, int>(requiredgrpid);

                    if (us != null)
                    {

                        var userGroups = UserGroup.GetUserGroupByUserSite(us.Id);
                        bool isGrpCoAgent = false;
                        // Every group other than 13 is removed, along with the user's settings
                        // whose keys match that group's default settings, and each removal is
                        // submitted at once. Finding group 13 sets isGrpCoAgent, and then no group
                        // or settings are added.
                        foreach (UserGroup usergroup in userGroups)
                        {
                            if (usergroup.GroupId != requiredgrpid)
                            {
                                //*Deleting all Group Default Settings
                                if (UserSetting.GetUserSettingByUserSite(us.Id).DataSource is IQueryable<UserSetting> userSettingsQuery)
                                    foreach (GroupDefaultSettings gds in usergroup.Group.GroupDefaultSettings)
                                    {
                                        UserSetting uset = (from ust in userSettingsQuery where ust.SettingsKey.Equals(gds.SettingsKey) select ust).FirstOrDefault();
                                        if (uset != null) Factory<DataCMSDataContext>.Remove<UserSetting>(uset);
                                    }
                                Factory<DataCMSDataContext>.Remove<UserGroup>(usergroup);
                                Factory<DataCMSDataContext>.SubmitChanges();
                            }
                            else isGrpCoAgent = true;
                        }

                        //*This part add the Group Default Setting for Associated Agent Group
                        if (!isGrpCoAgent)
                        {
                            // SingleOrDefault throws if the user-site holds group 13 more than
                            // once; with no match a fresh entity comes from the factory.
                            UserGroup newUserGroup = UserGroup.GetUserGroupByUserSite(us.Id).Where(usgs => usgs.GroupId == grp.Id).SingleOrDefault() ?? Factory<DataCMSDataContext>.GetNewEntity<UserGroup, int>();
                            newUserGroup.InsertDate = DateTime.Now;
                            newUserGroup.LastUpdated = DateTime.Now;
                            newUserGroup.GroupId = grp.Id;
                            newUserGroup.UserSiteId = us.Id;
                            var settings = CMS.Data.Entities.Setting.SiteSettings(site.Id);
                            // Each default setting's value is chosen in this order: a site setting
                            // whose key equals the format string, then AGENTS_TO_VIEW_RIGHTS
                            // substitution, then CURRENT_SITE_ID substitution, else the format
                            // text as is.
                            foreach (GroupDefaultSettings gds in grp.GroupDefaultSettings)
                            {
                                UserSetting set = null;
                                // For a saved user-site, an existing setting with the same key is
                                // reused so its value is overwritten rather than duplicated.
                                if (us.Id == 0) set = new UserSetting();
                                else set = UserSetting.AllUserSetting().Where(tmp => tmp.UserSiteId == us.Id && tmp.SettingsKey == gds.SettingsKey).SingleOrDefault() ?? new UserSetting();
                                set.SettingsKey = gds.SettingsKey;
                                string value = SiteExtensions.Key(settings, gds.SettingsValueFormat);
                                if (!string.IsNullOrEmpty(value))
                                {
                                    set.SettingsValue = value;
                                }
                                else if (gds.SettingsValueFormat.IndexOf("AGENTS_TO_VIEW_RIGHTS") != -1)
                                {
                                    if (SiteExtensions.Key(Setting.SiteSettings(site.Id), "IsAgentSite") == "1")
                                    {
                                        // On an agent site the placeholder becomes the member id:
                                        // with member Id 57, "(OfficeId@In@AGENTS_TO_VIEW_RIGHTS)"
                                        // loses "Office" and becomes "(Id@In@57)".
                                        set.SettingsValue = gds.SettingsValueFormat.Replace("Office", "").Replace("AGENTS_TO_VIEW_RIGHTS", $"{mem.Id}");
                                    }
                                    else
                                    {
                                        // DefaultOffices "(Id@In@12,34)" becomes "Id@In@12,34",
                                        // then splits on '@' into "Id", "In", "12,34", so the
                                        // placeholder is replaced by "12,34". Any other part count
                                        // leaves SettingsValue as it was.
                                        string shValue = SiteExtensions.Key(settings, "DefaultOffices");
                                        shValue = shValue.Replace("(", "").Replace(")", "");
                                        string[] str = shValue.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
                                        if (str.Length == 3)
                                        {
                                            set.SettingsValue = gds.SettingsValueFormat.Replace("AGENTS_TO_VIEW_RIGHTS", str[2]);
                                        }
                                    }
                                }
                                else if (gds.SettingsValueFormat.IndexOf("CURRENT_SITE_ID") != -1)
                                {
                                    set.SettingsValue = gds.SettingsValueFormat.Replace("CURRENT_SITE_ID", $"{site.Id}");
                                }
                                else
                                {
                                    set.SettingsValue = gds.SettingsValueFormat;
                                }

                                // Settings with no value are not added; the added ones and the
                                // group are written together by the single SubmitChanges that
                                // follows.
                                if (!string.IsNullOrEmpty(set.SettingsValue)) us.UserSettings.Add(set);
                            }


                            Factory<DataCMSDataContext>.SubmitChanges();
                        }


                    }



                    // With no currentSiteId the lookup uses site id 0. The member's designations
                    // on that site are saved again against the target site's memSite.
                    MemberSite mems = MemberSite.GetByMemberIdSiteId(memberId, currentSiteId ?? 0);
                    if (mems != null)
                    {
                        List<DesignationMemberSite> dmseetinglsit = DesignationMemberSite.GetByMemberSiteId(mems.Id);
                        foreach (DesignationMemberSite dems in dmseetinglsit)
                        {

                            DesignationMemberSite.Save(memSite.Id, dems.DesignationId);

                        }
                    }//if (mems != null)

                }//siteUser.Id != 0
            }//if (!isalreadyadded)

            // Contact details are copied only when a source site is given and differs from the
            // target site.
            if (currentSiteId.HasValue && currentSiteId.Value != site.Id)
            {
                var currentPerson = mem.ContactablePersonForSite(site.Id);

                // The target site gets its own contact person for the member's person when it has
                // none, so the copies below have somewhere to go.
                if (currentPerson == null)
                {
                    currentPerson = new ContactablePerson();
                    currentPerson.SiteId = site.Id;
                    currentPerson.PersonId = mem.PersonId;
                    currentPerson.Save();
                }

                    ///save site specific info
                    var sourcePerson = mem.ContactablePersonForSite(currentSiteId.Value);

                if (sourcePerson != null)
                {
                    // The career biography is copied only when the target has none; a new Remark
                    // is built field by field, so the target never shares the source's Remark row.
                    var listBio = sourcePerson.ContactablePersonBiographies.Where(b => b.BiographyType == BiographyType.Career).Select(b => b.Remark).FirstOrDefault();
                    if(listBio != null)
                    {
                        var listBioN = currentPerson.ContactablePersonBiographies.Where(b => b.BiographyType == BiographyType.Career).Select(b => b.Remark).FirstOrDefault();
                        if(listBioN == null)
                        {
                            listBioN = new Remark()
                            {
                                Language = listBio.Language,
                                IsVisible = listBio.IsVisible,
                                TextFormat = listBio.TextFormat,
                                Value = listBio.Value,
                            };
                            currentPerson.ContactablePersonBiographies.Add(new ContactablePersonBiography { Remark = listBioN, BiographyType = BiographyType.Career, ContactablePersonId = currentPerson.Id });
                            currentPerson.Save();
                        }
                    }

                    // An email is copied only if the target has none with the same type, address
                    // and ImportedFromMLSId, so repeated runs add no duplicates; each addition is
                    // saved at once.
                    foreach (PersonEmail pe in sourcePerson.PersonEmails)
                    {
                        if (!currentPerson.PersonEmails.Where(b => b.Email.EmailType == pe.Email.EmailType &&
                                                                  b.Email.EmailAddres == pe.Email.EmailAddres &&
                                                                  b.Email.ImportedFromMLSId == pe.Email.ImportedFromMLSId).Any())
                        {
                            var email = new Email()
                            {
                                EmailAddres = pe.Email.EmailAddres,
                                EmailType = pe.Email.EmailType,
                                ImportedFromMLSId = pe.Email.ImportedFromMLSId,
                                PreferenceOrder = pe.Email.PreferenceOrder,
                                PrivacyType = pe.Email.PrivacyType,
                                ShowOnline = pe.Email.ShowOnline
                            };
                            currentPerson.PersonEmails.Add(new PersonEmail() { PersonId = currentPerson.Id, Email = email });
                            currentPerson.Save();
                        }
                    }

                    // Phones follow the same rule as emails, matched on type, local number and
                    // ImportedFromMLSId.
                    foreach (PersonPhone pp in sourcePerson.PersonPhones)
                    {
                        if (!currentPerson.PersonPhones.Where(b => b.Phone.PhoneType == pp.Phone.PhoneType &&
                                                                  b.Phone.LocalNumber == pp.Phone.LocalNumber &&
                                                                  b.Phone.ImportedFromMLSId == pp.Phone.ImportedFromMLSId).Any())
                        {
                            var newPhone = new Phone()
                            {
                                LocalNumber = pp.Phone.LocalNumber,
                                PhoneType = pp.Phone.PhoneType,
                                ImportedFromMLSId = pp.Phone.ImportedFromMLSId,
                                PreferenceOrder = pp.Phone.PreferenceOrder,
                                PrivacyType = pp.Phone.PrivacyType,
                                ShowOnline = pp.Phone.ShowOnline
                            };
                            currentPerson.PersonPhones.Add(new PersonPhone() { PersonId = currentPerson.Id, Phone = newPhone });
                            currentPerson.Save();
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Reads the site's settings without the cache, so values saved earlier in the same request
        /// are seen. A non-agent site gets only office website entries; an agent site gets agent
        /// entries and member accounts.
        /// </summary>
        protected void AddSiteUsers(Site site, int? currentSiteId)
        {


            string Offices = SiteExtensions.Key(Setting.SiteSettingsNoCache(site.Id), "DefaultOffices");
            string isagentsite = SiteExtensions.Key(Setting.SiteSettingsNoCache(site.Id), "IsAgentSite");
            // A missing IsAgentSite setting or any value other than "1" counts as a non-agent
            // site.
            if (string.IsNullOrEmpty(isagentsite) || !isagentsite.Equals("1"))
            {

                string listingOfficeWhere = SiteExtensions.Key(Setting.SiteSettingsNoCache(site.Id), "AdminEditListings");

                // The clause runs from "(ListingOfficeId" up to, but not including, the next ")":
                // "(Status@Equal@A)(ListingOfficeId@In@5,7)" gives "(ListingOfficeId@In@5,7", then
                // "5,7", then ids 5 and 7. With no closing ")" after it, the length is negative
                // and Substring throws.
                if (listingOfficeWhere.IndexOf("ListingOfficeId") != -1)
                {
                    listingOfficeWhere = listingOfficeWhere.Substring(listingOfficeWhere.IndexOf("(ListingOfficeId"),
                        listingOfficeWhere.IndexOf(")", listingOfficeWhere.IndexOf("(ListingOfficeId")) -
                         listingOfficeWhere.IndexOf("(ListingOfficeId")
                        );

                    listingOfficeWhere = listingOfficeWhere.Replace("(ListingOfficeId@In@", "").Replace(")", "");
                    string[] listingOffices = listingOfficeWhere.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    foreach (string lof in listingOffices)
                    {
                        int lofint;
                        // Entries that do not parse as integers are skipped.
                        if (int.TryParse(lof, out lofint))
                        {
                            // Offices are added only when DefaultOffices is set and not
                            // "(Id@In@0)", and only when no entry for that office already exists.
                            // No member accounts are created on this path.
                            if (!string.IsNullOrEmpty(Offices) && Offices != "(Id@In@0)")
                                if (!Website.ExistsWebsiteEntry(site.Id, lofint, lofint, "Office"))
                                    Website.AddOfficeWebsite(site.Id, lofint);
                        }
                    }//foreach (string lof in listingOffices)

                }
            }


            if (!string.IsNullOrEmpty(isagentsite) && isagentsite.Equals("1"))
            {

                string listingAgentWhere = SiteExtensions.Key(Setting.SiteSettingsNoCache(site.Id), "AdminEditListings");

                // The same extraction as for offices, but the "(AgentId" clause may use either the
                // In or the Equal form, and both prefixes are removed.
                if (listingAgentWhere.IndexOf("(AgentId") != -1)
                {
                    listingAgentWhere = listingAgentWhere.Substring(listingAgentWhere.IndexOf("(AgentId"),
                        listingAgentWhere.IndexOf(")", listingAgentWhere.IndexOf("(AgentId")) -
                         listingAgentWhere.IndexOf("(AgentId")
                        );

                    listingAgentWhere = listingAgentWhere.Replace("(AgentId@In@", "").Replace("(AgentId@Equal@", "").Replace(")", "");

                    string[] listingAgent = listingAgentWhere.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    foreach (string agent in listingAgent)
                    {
                        int agentint;
                        if (int.TryParse(agent, out agentint))
                        {
                            if (!Website.ExistsWebsiteEntry(site.Id, agentint, null, "Agent"))
                                Website.AddAgentWebsite(site.Id, agentint);

                            // AddMembersToSite runs for every parsed agent id, even when its
                            // website entry already existed, so accounts and contact copies are
                            // updated on each run.
                            AddMembersToSite(site, agentint, currentSiteId);

                        } //if (int.TryParse(agent, out agentint))
                    } //foreach (string agent in listingAgent)

                } //if (listingAgentWhere.IndexOf("(AgentId") != -1)

            } //if (!string.IsNullOrEmpty(isagentsite) && isagentsite.Equals("1"))


        }









    }//class GeneratorUI
}
