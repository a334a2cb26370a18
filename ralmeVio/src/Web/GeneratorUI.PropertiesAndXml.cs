/*
 * Holds the generator page's state, the lists it binds, and its XML import and export. Most
 * settings are ViewState-backed properties that return a default when their key is absent, so they
 * survive postbacks; the auto-properties are rebuilt on each request. An uploaded generator file
 * comes in through the upload controller, is copied into the GeneratorXML folder, and has unwanted
 * characters stripped. It is then returned as a string or deserialized into a type.
 * UpdateXML_ToProperValues fills the string's bracketed placeholders with office, member, site and
 * contact values. TranslateCollectionToXML serializes an object and ends the response with it as a
 * downloadable XML file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using ralmeVio.Data.Entities;
using System.Xml.Serialization;
using darrenjohnstone.net.FileUpload;
using System.IO;
using System.Text;
using System.Web.UI;
using ralmeVio.Files.Data.Entities;
using Google.Apis.Urlshortener.v1.Data;
using ralmeVio.Data;
using ralmeVio.CMS.Data.Entities;
using System.Data.Linq;
using System.Web.UI.WebControls;
using System.Xml;

namespace ralmeVio.Web
{
    /// <summary>
    /// This is the main website generator page
    /// </summary>
    public partial class GeneratorUI : WebsitesAdminBase
    {
        #region Functions
        #region List Bindings
        /// <summary>
        /// Fills the repeater with generator pages in the Forms category; the companion method
        /// below uses the HtmlPage category, so the two repeaters list separate page groups.
        /// </summary>
        private void BindHtmlPagesWithForms(Repeater rptHtmlWithForms)
        {
            List<CMS.Data.Entities.Generator_Page> cmsPages = CMS.Data.Entities.Generator_Page.GetByPageCategory(CMS.PageCategory.Forms);
            rptHtmlWithForms.DataSource = cmsPages;
            rptHtmlWithForms.DataBind();
        }

        private void BindHtmlPagesWithoutForms(Repeater rptHtmlWithoutForms)
        {
            List<CMS.Data.Entities.Generator_Page> cmsPages = CMS.Data.Entities.Generator_Page.GetByPageCategory(CMS.PageCategory.HtmlPage);
            rptHtmlWithoutForms.DataSource = cmsPages;
            rptHtmlWithoutForms.DataBind();
        }

        /// <summary>
        /// Binds every MLS system by Name and Id, then inserts a "Select MLS" entry with value "-1"
        /// at the top. The insert runs after DataBind so the binding does not clear it.
        /// </summary>
        private void BindMLSSystems(DropDownList ddlMlsIdVar)
        {
            List<MlsSystem> mlsSystems = MlsSystem.List();
            ddlMlsIdVar.DataSource = mlsSystems;
            ddlMlsIdVar.DataTextField = "Name";
            ddlMlsIdVar.DataValueField = "Id";
            ddlMlsIdVar.DataBind();
            ddlMlsIdVar.Items.Insert(0, new ListItem("Select MLS", "-1"));
            // Preselects the MLS whose Id is 1, not the "-1" placeholder, so the list opens on a
            // real system.
            ddlMlsIdVar.SelectedValue = "1";
        }
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Plain auto-properties such as this one are not kept in ViewState, so they start empty on
        /// every request and must be set again before use.
        /// </summary>
        protected List<CMS.Data.Entities.Generator_Template> UsableTemplates { get; set; }
        protected List<CMS.Data.Entities.Template> CurrentSiteTemplates { get; set; }
        /// <summary>
        /// Both dictionaries are kept in ViewState and return null when nothing is stored. Callers
        /// must therefore check for null before reading entries.
        /// </summary>
        protected Dictionary<string, int> Categories
        {
            get { if (ViewState["Categories"] != null) return (Dictionary<string, int>)ViewState["Categories"]; else return null; }
            set { ViewState["Categories"] = value; }
        }
        /// <summary>
        /// Always false, whatever the page state.
        /// </summary>
        protected bool ImplementOnline { get { return false; } }
        /// <summary>
        /// Stored under the ViewState key "Template", not "Templates", so any code reading
        /// ViewState directly must use that key.
        /// </summary>
        protected Dictionary<string, int> Templates
        {
            get { if (ViewState["Template"] != null) return (Dictionary<string, int>)ViewState["Template"]; else return null; }
            set { ViewState["Template"] = value; }
        }
        protected List<CMS.Data.Entities.Template> CurrentThemeTemplates { get; set; }
        /// <summary>
        /// When nothing is stored, the getter returns a fresh GeneratorData without saving it.
        /// Changes to that object are lost unless it is assigned back through the setter. Whatever
        /// is assigned must be serializable for ViewState to keep it.
        /// </summary>
        protected GeneratorData GeneratorMainData
        {
            get { if (ViewState["GeneratorData"] != null) return (GeneratorData)ViewState["GeneratorData"]; else return new GeneratorData(); }
            set { ViewState["GeneratorData"] = value; }
        }
        protected string FileAsString
        {
            get { if (ViewState["FileAsString"] != null) return ViewState["FileAsString"].ToString(); else return string.Empty; }
            set { ViewState["FileAsString"] = value; }
        }
        /// <summary>
        /// As with GeneratorMainData, an absent list comes back as a new empty list that is not
        /// stored. Adding items therefore has no lasting effect until the list is assigned back.
        /// </summary>
        protected List<CMS.Data.Entities.Template> TemplateList
        {
            get
            {
                if (ViewState["TemplateList"] != null)
                    return (List<CMS.Data.Entities.Template>)ViewState["TemplateList"];
                else
                    return new List<CMS.Data.Entities.Template>();
            }
            set { ViewState["TemplateList"] = value; }
        }
        /// <summary>
        /// Computed on every read from the rewriter's base path and never stored in ViewState.
        /// </summary>
        protected string EmailTemplateFullUrl { get { return RewriterUrlUtil.GetFullBasePath(); } }
        protected string OfficeConfirmationCode
        {
            get { if (ViewState["OfficeConfirmationCode"] != null) return ViewState["OfficeConfirmationCode"].ToString(); else return string.Empty; }
            set { ViewState["OfficeConfirmationCode"] = value; }
        }
        protected string WebsiteName
        {
            get { if (ViewState["WebsiteName"] != null) return ViewState["WebsiteName"].ToString(); else return string.Empty; }
            set { ViewState["WebsiteName"] = value; }
        }
        protected string WebsiteHomeUrl
        {
            get { if (ViewState["WebsiteHomeUrl"] != null) return ViewState["WebsiteHomeUrl"].ToString(); else return string.Empty; }
            set { ViewState["WebsiteHomeUrl"] = value; }
        }
        protected string WebsiteWebmasterEmail
        {
            get { if (ViewState["WebsiteWebmasterEmail"] != null) return ViewState["WebsiteWebmasterEmail"].ToString(); else return string.Empty; }
            set { ViewState["WebsiteWebmasterEmail"] = value; }
        }
        protected string WebsiteDescription
        {
            get { if (ViewState["WebsiteDescription"] != null) return ViewState["WebsiteDescription"].ToString(); else return string.Empty; }
            set { ViewState["WebsiteDescription"] = value; }
        }
        protected string WebsiteMasterPageFolder
        {
            get { if (ViewState["WebsiteMasterPageFolder"] != null) return ViewState["WebsiteMasterPageFolder"].ToString(); else return string.Empty; }
            set { ViewState["WebsiteMasterPageFolder"] = value; }
        }
        /// <summary>
        /// The stored value is read back through ToString and Int32.Parse, and gives 0 when unset.
        /// A non-numeric stored value would make the getter throw.
        /// </summary>
        protected int WebsiteMlsSystem
        {
            get { if (ViewState["WebsiteMlsSystem"] != null) return Int32.Parse(ViewState["WebsiteMlsSystem"].ToString()); else return 0; }
            set { ViewState["WebsiteMlsSystem"] = value; }
        }
        protected string WebsiteCulture
        {
            get { if (ViewState["WebsiteCulture"] != null) return ViewState["WebsiteCulture"].ToString(); else return string.Empty; }
            set { ViewState["WebsiteCulture"] = value; }
        }
        protected string WebsiteMapType
        {
            get { if (ViewState["WebsiteMapType"] != null) return ViewState["WebsiteMapType"].ToString(); else return string.Empty; }
            set { ViewState["WebsiteMapType"] = value; }
        }
        /// <summary>
        /// Unlike WebsiteMlsSystem, an unset OfficeId reads as -1, which callers can use to tell
        /// "no office chosen" apart from 0.
        /// </summary>
        protected int OfficeId
        {
            //OfficeId Properties
            get { if (ViewState["OfficeId"] != null) return Int32.Parse(ViewState["OfficeId"].ToString()); else return -1; }
            set { ViewState["OfficeId"] = value; }
        }
        protected string OfficeName
        {
            get { if (ViewState["OfficeName"] != null) return ViewState["OfficeName"].ToString(); else return string.Empty; }
            set { ViewState["OfficeName"] = value; }
        }
        protected string OfficeMLSID
        {
            get { if (ViewState["OfficeMLSID"] != null) return ViewState["OfficeMLSID"].ToString(); else return string.Empty; }
            set { ViewState["OfficeMLSID"] = value; }
        }
        protected string OfficeMLSNumber
        {
            get { if (ViewState["OfficeMLSNumber"] != null) return ViewState["OfficeMLSNumber"].ToString(); else return string.Empty; }
            set { ViewState["OfficeMLSNumber"] = value; }
        }
        protected string OfficeAddressStreetName
        {
            get { if (ViewState["OfficeAddressStreetName"] != null) return ViewState["OfficeAddressStreetName"].ToString(); else return string.Empty; }
            set { ViewState["OfficeAddressStreetName"] = value; }
        }
        protected string OfficeAddressCity
        {
            get { if (ViewState["OfficeAddressCity"] != null) return ViewState["OfficeAddressCity"].ToString(); else return string.Empty; }
            set { ViewState["OfficeAddressCity"] = value; }
        }
        protected string OfficeAddressStateOrProvince
        {
            get { if (ViewState["OfficeAddressStateOrProvince"] != null) return ViewState["OfficeAddressStateOrProvince"].ToString(); else return string.Empty; }
            set { ViewState["OfficeAddressStateOrProvince"] = value; }
        }
        protected string OfficeAddressCounty
        {
            get { if (ViewState["OfficeAddressCounty"] != null) return ViewState["OfficeAddressCounty"].ToString(); else return string.Empty; }
            set { ViewState["OfficeAddressCounty"] = value; }
        }
        protected string OfficeAddressCountry
        {
            get { if (ViewState["OfficeAddressCountry"] != null) return ViewState["OfficeAddressCountry"].ToString(); else return string.Empty; }
            set { ViewState["OfficeAddressCountry"] = value; }
        }
        protected string OfficeAddressZip
        {
            get { if (ViewState["OfficeAddressZip"] != null) return ViewState["OfficeAddressZip"].ToString(); else return string.Empty; }
            set { ViewState["OfficeAddressZip"] = value; }
        }
        protected string OfficeEmailAddress
        {
            get { if (ViewState["OfficeEmailAddress"] != null) return ViewState["OfficeEmailAddress"].ToString(); else return string.Empty; }
            set { ViewState["OfficeEmailAddress"] = value; }
        }
        protected string OfficePhoneNumber
        {
            get { if (ViewState["OfficePhoneNumber"] != null) return ViewState["OfficePhoneNumber"].ToString(); else return string.Empty; }
            set { ViewState["OfficePhoneNumber"] = value; }
        }
        protected string OfficeFaxNumber
        {
            get { if (ViewState["OfficeFaxNumber"] != null) return ViewState["OfficeFaxNumber"].ToString(); else return string.Empty; }
            set { ViewState["OfficeFaxNumber"] = value; }
        }
        protected string OfficeAddressLongitude
        {
            get { if (ViewState["OfficeAddressLongitude"] != null) return ViewState["OfficeAddressLongitude"].ToString(); else return string.Empty; }
            set { ViewState["OfficeAddressLongitude"] = value; }
        }
        protected string OfficeAddressLatitude
        {
            get { if (ViewState["OfficeAddressLatitude"] != null) return ViewState["OfficeAddressLatitude"].ToString(); else return string.Empty; }
            set { ViewState["OfficeAddressLatitude"] = value; }
        }
        #endregion

        #region Functions

        /// <summary>
        /// Serializes the object with XmlSerializer for its declared type T, replaces the current
        /// response with it as an XML attachment, and ends the request.
        /// </summary>
        protected void TranslateCollectionToXML<T>(T collection, bool isScaffold = false, string fileName = "")
        {
            try
            {
                MemoryStream ms = new MemoryStream();

                XmlSerializer xmlDoc = new XmlSerializer(typeof(T));
                xmlDoc.Serialize(ms, collection);

                // Serialization leaves the stream positioned at its end, so it is rewound;
                // otherwise CopyTo would send an empty file.
                ms.Position = 0;

                var response = HttpContext.Current.Response;
                // Discards any page output already buffered, so the download contains only the
                // XML.
                response.Clear();
                response.ContentType = "text/xml";
                // Without a file name, the current site's name with spaces removed is used. For
                // example, "Main Site" gives "MainSite_Scaffold.xml" when isScaffold is true, or
                // "MainSite_2.xml" otherwise.
                if (fileName == "")
                    fileName = CurrentSite.Name.Replace(" ", "");
                if (isScaffold)
                    response.AddHeader("Content-Disposition", "attachment; filename=" + fileName + "_Scaffold.xml");
                else
                    response.AddHeader("Content-Disposition", "attachment; filename=" + fileName + "_2.xml");

                ms.CopyTo(response.OutputStream);

                // The XML is sent and nothing written after it is: under Mono, End() does not always stop
                // the page (it only completes the request when it cannot abort the thread), which would
                // then render its markup after the XML.
                response.Flush();
                response.SuppressContent = true;
                // End() stops the page by aborting the thread. The empty catch below also receives
                // that abort, and the runtime raises it again when the catch block finishes.
                response.End();
            }
            catch { }
        }

        /// <summary>
        /// Returns the uploaded bytes decoded as UTF-8, with characters that would upset XML
        /// parsing removed; see UploadedFileToStringBuilder.
        /// </summary>
        protected static string UploadedFileToXMLReadyString(Binary binary)
        {

            return UploadedFileToStringBuilder(binary).ToString();
        }

        /// <summary>
        /// Re-encodes the cleaned text with Encoding.UTF8.GetBytes, which writes no byte-order
        /// mark, so XElement.Load reads the stream from its first real character.
        /// </summary>
        protected static MemoryStream UploadedFileToXMLReadyStream(Binary binary)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(UploadedFileToStringBuilder(binary).ToString()));
        }

        /// <summary>
        /// Builds the cleaned text character by character, shared by the string and stream variants
        /// above.
        /// </summary>
        private static StringBuilder UploadedFileToStringBuilder(Binary binary)
        {
            StringBuilder sb = new StringBuilder();
            // Encoding.UTF8.GetString keeps a leading byte-order mark as the character U+FEFF; the
            // filter below drops it, since it lies above 'ü'.
            string s = Encoding.UTF8.GetString(binary.ToArray());
            if (s == null)
                return null;

            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if ((((ch < ' ') || ('ü' < ch)) && (((ch != '\t') && (ch != '\n')) && (ch != '\r'))))
                {
                    continue;
                }
                sb.Append(ch);
            }
            return sb;
        }


        /// <summary>
        /// Returns a copy of the XML text with its bracketed placeholders replaced. The site name,
        /// contact email and alias are worked out from the office, the optional member and the
        /// offices ticked in the repeater. Each string.Replace acts on every occurrence, and a null
        /// replacement value deletes the placeholder.
        /// </summary>
        protected string UpdateXML_ToProperValues(string fileAsString, Repeater rptOffices, int memberId, int officeId, int currentSiteId, string siteName, string themeName, string mlsId, string companyURL, string zillowScreenName)
        {
            string fileAltered = fileAsString;
            int siteId = currentSiteId;

            Email email = null;
            string siteAliasPart = "";
            // If any item or alternating item in the offices repeater has chkOfficeId ticked,
            // siteId becomes 0. The member branch below then takes its name from the member's
            // office instead of the current site.
            foreach (RepeaterItem item in rptOffices.Items)
            {
                if (item.ItemType == ListItemType.AlternatingItem || item.ItemType == ListItemType.Item)
                {
                    CheckBox chkOfficeId = Helper.FindControlRecursive(item, "chkOfficeId") as CheckBox;
                    if (chkOfficeId != null && chkOfficeId.Checked)
                        siteId = 0;
                }
            }
            // The office supplies a fallback site name, used only when none was passed in, and the
            // default contact email. A member's personal email can replace that email later.
            if (officeId != 0)
            {
                ralmeVio.Data.Entities.Office office = ralmeVio.Data.Entities.Office.GetByOfficeId(officeId);
                if (office != null)
                {
                    if (string.IsNullOrEmpty(siteName))
                        siteName = office.OfficeName;
                    email = office.DisplayEmail;
                }
            }
            if (memberId != 0)
            {
                Member member = Member.GetByMemberId(memberId);
                if (member != null)
                {
                    string memberFirstName = member?.Person?.FirstName;
                    string memberLastName = member?.Person?.LastName;
                    // With a parent site, for example site "Harbor" and member "Ann Lee", the name
                    // becomes "Harbor - Ann Lee". Otherwise the member's office corporate name is
                    // used as the prefix. Failing that, the theme name without "_AgentSubsite" is
                    // used, so "Coastal_AgentSubsite" gives "Coastal - Ann Lee".
                    if (siteId != 0)
                    {
                        Site siteTemp = ralmeVio.CMS.Data.Entities.Site.GetSiteByIdNoCache(siteId);
                        siteName = siteTemp.Name + " - " + memberFirstName + " " + memberLastName;
                    }
                    else
                    {
                        if (member?.Office != null)
                            siteName = member.Office?.OfficeCorporateName + " - " + memberFirstName + " " + memberLastName;
                        else
                            siteName = themeName.Replace("_AgentSubsite", "") + " - " + memberFirstName + " " + memberLastName;
                    }

                    fileAltered = fileAltered.Replace("[AgentId]", member.Id.ToString());
                    fileAltered = fileAltered.Replace("[MemberOfficeId]", member.OfficeId?.ToString());
                    // With a ticked office, [ParentSiteId] becomes "0", since siteId was reset
                    // above.
                    fileAltered = fileAltered.Replace("[ParentSiteId]", siteId.ToString());

                    Poc poc = Poc.GetPocBySiteId(siteId);

                    // Takes the first point-of-contact item for the site that is not a member.
                    PocItem pocItem = PocItem.QueryableForSiteId(siteId, null).Where(@_ => !@_.IsMember).FirstOrDefault();
                    // A point of contact counts only if its first or last name is still non-empty
                    // after "&nbsp;" is removed. Otherwise the office corporate name is used as
                    // the first name and the last name is left blank.
                    if (pocItem != null && (pocItem?.ContactablePerson?.Person?.FirstName.Replace("&nbsp;", "") != "" || pocItem?.ContactablePerson?.Person?.LastName.Replace("&nbsp;", "") != ""))
                    {
                        fileAltered = fileAltered.Replace("[POC_FirstName]", pocItem?.ContactablePerson?.Person?.FirstName);
                        fileAltered = fileAltered.Replace("[POC_LastName]", pocItem?.ContactablePerson?.Person?.LastName);
                    }
                    else
                    {
                        fileAltered = fileAltered.Replace("[POC_FirstName]", member.Office?.OfficeCorporateName);
                        fileAltered = fileAltered.Replace("[POC_LastName]", string.Empty);
                    }
                    // Picks the first email of the member's contact record for this site that is
                    // Personal and marked ShowOnline. If one exists, it overrides the office email
                    // for [SendEmailTo].
                    Email e = member.ContactablePersonForSite(siteId).PersonEmails.Where((PersonEmail b) => b.Email.EmailType == EmailType.Personal && b.Email.ShowOnline == true).Select((PersonEmail b) => b.Email).FirstOrDefault();
                    if (e != null)
                        email = e;
                    siteAliasPart = themeName.Replace("_AgentSubsite", "") + "_" + memberFirstName.Replace(" ", "").Replace("\"", "") + memberLastName.Replace(" ", "").Replace("\"", "");
                }
            }
            else
            {
                siteAliasPart = themeName;
            }

            // The alias placed in [SiteAliasPart] is always built from the final siteName with
            // spaces, double quotes and hyphens removed. For example, "Harbor - Ann Lee" becomes
            // "HarborAnnLee".
            siteAliasPart = siteName.Replace(" ", "").Replace("\"", "").Replace("-", "");
            fileAltered = fileAltered.Replace("[OfficeId]", officeId.ToString());
            // In the member branch, [MemberOfficeId] was already replaced with the member's own
            // office id, or removed when that id is null. This line therefore only has an effect
            // when no member was given.
            fileAltered = fileAltered.Replace("[MemberOfficeId]", officeId.ToString());
            // With no office email and no member email, email is null and the placeholder is
            // simply removed.
            fileAltered = fileAltered.Replace("[SendEmailTo]", email?.EmailAddres);
            // An empty or missing company URL becomes "#", so links built from [CompanyURL] stay
            // valid markup.
            fileAltered = fileAltered.Replace("[CompanyURL]", !string.IsNullOrEmpty(companyURL) ? companyURL : "#");
            fileAltered = fileAltered.Replace("[SiteName]", siteName);
            fileAltered = fileAltered.Replace("[ThemeName]", themeName);
            fileAltered = fileAltered.Replace("[MlsId]", mlsId);
            fileAltered = fileAltered.Replace("[SiteAliasPart]", siteAliasPart);
            fileAltered = fileAltered.Replace("[ZillowScreenName]", zillowScreenName);
            // Strips the XML character reference for the null character, which XML does not allow,
            // so the result can still be parsed.
            fileAltered = fileAltered.Replace("&#x0;", "");
            return fileAltered;
        }

        /// <summary>
        /// Maps an uploaded file name into the GeneratorXML folder. Path.GetFileName drops any
        /// directory part, so "..\\x.xml" becomes "x.xml". The full path must then still begin with
        /// the folder path plus a separator, or null is returned. Any exception, such as illegal
        /// path characters, also gives null, and callers then skip the disk copy.
        /// </summary>
        private static string GetGeneratorXmlFileLocation(string uploadedFileName)
        {
            try
            {
                string baseFolder = Path.GetFullPath(HttpContext.Current.Server.MapPath("~/administration/WebsitesAdmin/GeneratorXML"));
                string fileName = Path.GetFileName(uploadedFileName);
                if (string.IsNullOrEmpty(fileName))
                    return null;
                string fileLocation = Path.GetFullPath(Path.Combine(baseFolder, fileName));
                string basePrefix = baseFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!fileLocation.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
                    return null;
                return fileLocation;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Runs only when the upload controller holds exactly one file; otherwise it returns an
        /// empty string. The stored UploadedFile is found by the upload's Identifier. A non-numeric
        /// or zero identifier also gives an empty string.
        /// </summary>
        protected string LoadXMLasString()
        {
            DJUploadController djUploadController = DJUploadController.GetController(this.Page);

            if (djUploadController != null && djUploadController.Status.UploadedFiles.Count == 1)
            {
                // Keeps only the text after the last backslash, because some browsers send the
                // client's full Windows path as the file name.
                string uploadedFileName =
                    djUploadController.Status.UploadedFiles[0].FileName.Substring(
                        djUploadController.Status.UploadedFiles[0].FileName.LastIndexOf(("\\")) + 1);

                string fileLocation = GetGeneratorXmlFileLocation(uploadedFileName);
                int templateId = 0;
                try
                {
                    templateId = Convert.ToInt32(djUploadController.Status.UploadedFiles[0].Identifier);
                }
                catch
                {
                    templateId = 0;
                }
                if (templateId != 0)
                {
                    UploadedFile uploadedFile = UploadedFile.GetById(templateId);
                    try
                    {
                        if (fileLocation != null)
                        {
                            // Any earlier file of the same name is replaced by the new upload.
                            if (File.Exists(fileLocation))
                                File.Delete(fileLocation);
                            using (FileStream fs = new FileStream(fileLocation, FileMode.Create))
                            {
                                // BinaryWriter uses its encoding only when writing strings.
                                // Write(byte[]) copies the stored bytes unchanged, so no
                                // byte-order mark is added to the file.
                                using (BinaryWriter writer = new BinaryWriter(fs, new UTF8Encoding(true)))
                                {
                                    writer.Write(uploadedFile.FileContents.ToArray(), 0, uploadedFile.FileContents.Length);

                                    writer.Flush();
                                    writer.Close();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while saving the disk copy is caught here. The method still
                        // returns the content read from the stored upload.
                        string temp = ex.Message;
                    }

                    // The returned text comes from the stored upload, not from the disk copy, and
                    // is cleaned by UploadedFileToXMLReadyString.
                    return UploadedFileToXMLReadyString(uploadedFile.FileContents);

                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Follows the same upload lookup and disk copy as LoadXMLasString, then deserializes the
        /// cleaned content into T. It returns default(T) when there is not exactly one upload or
        /// its identifier is not a non-zero number.
        /// </summary>
        protected T LoadXMLasObj<T>()
        {
            T _getFile = default(T);
            DJUploadController djUploadController = DJUploadController.GetController(this.Page);

            if (djUploadController != null && djUploadController.Status.UploadedFiles.Count == 1)
            {
                string uploadedFileName =
                    djUploadController.Status.UploadedFiles[0].FileName.Substring(
                        djUploadController.Status.UploadedFiles[0].FileName.LastIndexOf(("\\")) + 1);

                string fileLocation = GetGeneratorXmlFileLocation(uploadedFileName);
                int templateId = 0;
                try
                {
                    templateId = Convert.ToInt32(djUploadController.Status.UploadedFiles[0].Identifier);
                }
                catch
                {
                    templateId = 0;
                }
                if (templateId != 0)
                {
                    UploadedFile uploadedFile = UploadedFile.GetById(templateId);
                    try
                    {
                        if (fileLocation != null)
                        {
                            if (File.Exists(fileLocation))
                                File.Delete(fileLocation);
                            using (FileStream fs = new FileStream(fileLocation, FileMode.Create))
                            {

                                using (BinaryWriter writer = new BinaryWriter(fs, new UTF8Encoding(false)))
                                {
                                    writer.Write(uploadedFile.FileContents.ToArray(), 0, uploadedFile.FileContents.Length);

                                    writer.Flush();
                                    writer.Close();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        string temp = ex.Message;
                    }

                    // The cleaned content is parsed into an XElement and read back through an
                    // XmlReader for XmlSerializer. Parse or deserialization errors are not caught
                    // here and reach the caller.
                    XmlReader r = XElement.Load(UploadedFileToXMLReadyStream(uploadedFile.FileContents)).CreateReader();
                    XmlSerializer b = new XmlSerializer(typeof(T));
                    _getFile = (T)(b.Deserialize(r));
                    return _getFile;


                }
            }
            // Reached only without a usable upload, so the value is still default(T), which is
            // null for reference types.
            return _getFile;

        }
        #endregion
    }

}
