/*
 * Takes a contact list uploaded as CSV or Excel, checks every row, shows accepted and rejected
 * rows, and saves the rows the user leaves ticked as contacts of the current site. btnUpload_Click
 * writes the upload into the upload folder and picks ImportDataCSV or ImportDataXLS by extension.
 * Both fill the session-held dtImport, seed SelectedRows with every accepted row number and pass
 * the two tables to the abstract display hooks. The checkbox handlers then add and remove row
 * numbers in SelectedRows across postbacks. Either import button runs ImportContacts over the
 * dtImport rows whose numbers are still selected, so an upload has to come before an import for
 * there to be anything to save.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using ralmeVio.Files.Data.Entities;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;
using ralmeVio.CMS;
using ralmeVio.Files;
using ralmeVio.Web;
using System.Collections;

namespace ralmeVio.Administration
{

    /// <summary>
    /// The base keeps all parsing, checking and saving, while a derived page supplies every visible
    /// change through the abstract hooks below. The hooks are called from the upload, parse and
    /// import paths in this class and never directly by the page.
    /// </summary>
    public abstract class AdministrationImportContacts : AdministrationAgentsModule
    {
        /// <summary>
        /// Runs on every page load, before any button handler.
        /// </summary>
        protected abstract void ShowImportButtonIfHasAccess();
        protected abstract void butUploadUploaded(UploadedFile uploadedFile);
        protected abstract void butUploadException(Exception exc);
        protected abstract void ImportDataCSVHasRows(DataTable dtImport);
        protected abstract void ImportDataCSVNoRows(DataTable dtNoImport);
        protected abstract void HideImportPanel();
        protected abstract void HideNoImportPanel();
        protected abstract void ClearAfterImport();

        /// <summary>
        /// Full path of the stored upload, kept in ViewState so it survives postbacks. It is empty
        /// when nothing was stored or when parsing failed, because the catch in btnUpload_Click
        /// resets it.
        /// </summary>
        protected string CsvFileFullName
        {
            get { return ViewState["CsvFileFullName"] != null ? ViewState["CsvFileFullName"].ToString() : ""; }
            set { ViewState["CsvFileFullName"] = value; }
        }

        /// <summary>
        /// Kept in Session rather than ViewState because the table can be large and must still be
        /// there when an import button posts back. The getter never returns null: it creates and
        /// stores an empty table on first read.
        /// </summary>
        protected DataTable dtImport
        {
            get
            {
                if (Session["dtImport"]==null)
                    Session["dtImport"] = new DataTable();
                return (DataTable) Session["dtImport"];
            }
            set
            {
                Session["dtImport"] = value;
            }
        }  

        /// <summary>
        /// Row numbers, held as strings, of the accepted rows that are currently ticked.
        /// ImportContacts compares them with RowNumber.ToString(), so the CSV path (numbers from 1)
        /// and the Excel path (numbers from 2) must add values in that same text form.
        /// </summary>
        protected List<string> SelectedRows
        {
            get
            {
                if (ViewState["SelectedRows"] == null)
                    ViewState["SelectedRows"] = new List<string>();
                return (List<string>) ViewState["SelectedRows"];
            }
            set
            {
                ViewState["SelectedRows"] = value;
            }
        }                                        

        protected void Page_Load(object sender, EventArgs e)
        {
            ShowImportButtonIfHasAccess();
        }

        protected void btnUpload_Click(object sender, EventArgs e)
        {
            // The upload control's status names the file it has just received, and an identifier
            // of 0 means no file came with this postback.
            darrenjohnstone.net.FileUpload.DJUploadController upl = darrenjohnstone.net.FileUpload.DJUploadController.GetController(this.Page);

            if (upl.Status.CurrentFileIdentifier == 0)
                return;

            UploadedFile newUpFile = UploadedFile.GetById(upl.Status.CurrentFileIdentifier);
            if (newUpFile != null)
            {
                // Server.MapPath resolves relative to the current page, so the folder is the
                // "upload" directory beside that page. Path.GetFullPath normalises it before the
                // prefix test below.
                string uploadFolder = Path.GetFullPath(Server.MapPath("upload"));
                // Path.GetFileName keeps only the last segment of the client-supplied name, so a
                // name such as "..\x\list.csv" becomes "list.csv".
                string uploadFileName = Path.GetFileName(newUpFile.FileName);
                if (string.IsNullOrEmpty(uploadFileName))
                    return;
                string uploadFullName = Path.GetFullPath(Path.Combine(uploadFolder, uploadFileName));
                if (!uploadFullName.StartsWith(uploadFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    return;
                // The extension is lower-cased for this whitelist, so "List.CSV" gives ".csv" and
                // is accepted.
                string uploadExtension = Path.GetExtension(uploadFileName).ToLowerInvariant();
                if (uploadExtension != ".csv" && uploadExtension != ".xls" && uploadExtension != ".xlsx")
                    return;
                // The path is saved to ViewState before writing, so the parsers and later
                // postbacks read the same file.
                CsvFileFullName = uploadFullName;
                // FileMode.Create overwrites any earlier upload with the same file name in the
                // folder.
                FileStream objfilestream = new FileStream(CsvFileFullName, FileMode.Create);
                BinaryWriter objbinaryreader = new BinaryWriter(objfilestream);
                objbinaryreader.Write(newUpFile.FileContents.ToArray());
                objbinaryreader.Flush();
                objbinaryreader.Close();
                objfilestream.Close();

                // The derived page is told about the stored file before parsing starts, so its
                // reaction happens even when parsing later throws.
                butUploadUploaded(newUpFile);

                try
                {
                    // This compares the extension as written, without the lower-casing used by the
                    // whitelist above, and an extension matching neither branch parses nothing.
                    string fileExtension = Path.GetExtension(CsvFileFullName);
                    if (fileExtension == ".xls" || fileExtension == ".xlsx")
                        ImportDataXLS();
                    else if (fileExtension == ".csv")
                        ImportDataCSV();
                }
                catch (Exception ex)
                {
                    // Any parse or database failure clears the stored path and goes to the page's
                    // exception hook. dtImport keeps whatever the failing parser had already put
                    // in it.
                    CsvFileFullName = "";
                    butUploadException(ex);
                }
            }
        }

        private void ImportDataCSV()
        {
            // Assigning a fresh table replaces the session copy, dropping rows from any earlier
            // upload before new ones are added.
            dtImport = new DataTable();
            dtImport.Columns.Add("First Name", typeof (string));
            dtImport.Columns.Add("Last Name", typeof (string));
            dtImport.Columns.Add("Email", typeof (string));
            dtImport.Columns.Add("Work", typeof (string));
            dtImport.Columns.Add("Cell", typeof (string));
            dtImport.Columns.Add("Fax", typeof (string));
            dtImport.Columns.Add("Notes", typeof (string));
            dtImport.Columns.Add("Title", typeof (string));
            dtImport.Columns.Add("Address", typeof (string));
            dtImport.Columns.Add("City", typeof (string));
            dtImport.Columns.Add("State", typeof (string));
            dtImport.Columns.Add("Zip", typeof (string));
            dtImport.Columns.Add("Group", typeof(string));
            dtImport.Columns.Add("Agent", typeof(string));
            dtImport.Columns.Add("RowNumber", typeof (int));

            // Holds rejected rows only for this call. It is handed to ImportDataCSVNoRows and not
            // stored, and its extra Error column carries the reason.
            var dtNoImport = new DataTable();
            dtNoImport.Columns.Add("First Name", typeof (string));
            dtNoImport.Columns.Add("Last Name", typeof (string));
            dtNoImport.Columns.Add("Email", typeof (string));
            dtNoImport.Columns.Add("Work", typeof (string));
            dtNoImport.Columns.Add("Cell", typeof (string));
            dtNoImport.Columns.Add("Fax", typeof (string));
            dtNoImport.Columns.Add("Notes", typeof (string));
            dtNoImport.Columns.Add("Title", typeof (string));
            dtNoImport.Columns.Add("Address", typeof (string));
            dtNoImport.Columns.Add("City", typeof (string));
            dtNoImport.Columns.Add("State", typeof (string));
            dtNoImport.Columns.Add("Zip", typeof (string));
            dtNoImport.Columns.Add("Group", typeof (string));
            dtNoImport.Columns.Add("Agent", typeof(string));
            dtNoImport.Columns.Add("Error", typeof (string));
            dtNoImport.Columns.Add("RowNumber", typeof (int));

            // Counts records from 0, and the stored RowNumber is rowNumber + 1, so the first data
            // record after the header is shown as row 1.
            var rowNumber = 0;

            // Every accepted row is added as selected below, so old selections are cleared first.
            SelectedRows.Clear();

            // Tracks emails already accepted from this file. A later record with the same email,
            // compared exactly and case-sensitively, is rejected as a duplicate.
            var emailsInFile = new ArrayList();

            // Emails already stored for this site are loaded once, and every record is checked
            // against this list in memory.
            var contactEmails = Contact.GetContactEmailsBySite(SiteId);

            using (var sr = new StreamReader(CsvFileFullName))
            {
                using (var csv = new CsvHelper.CsvReader(sr))
                {
                    // The class map links the header names "First Name" and "Last Name" to their
                    // properties. The other properties match header names equal to the property
                    // names.
                    csv.Configuration.RegisterClassMap<ImportContactMap>();

                    // ToList reads the whole file before any checks run, so a read or mapping
                    // error throws before any row is sorted.
                    var records = csv.GetRecords<ImportContact>().ToList();

                    foreach (var record in records)
                    {
                        var validContact = true;
                        var failMessage = "";

                        if (string.IsNullOrEmpty(record.FirstName))
                            record.FirstName = "N/A";

                        if (string.IsNullOrEmpty(record.LastName))
                            record.LastName = "N/A";

                        // A blank email is replaced by a marker and skips every email check.
                        // Several blank-email rows are therefore all accepted, and ImportContacts
                        // later gives each a generated address.
                        if (string.IsNullOrEmpty(record.Email))
                        {
                            record.Email = "Autogenerated";
                        }
                        else
                        {
                            if (!System.Text.RegularExpressions.Regex.IsMatch(record.Email, @"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$"))
                            {
                                validContact = false;
                                failMessage += " The email in not in a correct format! ";
                            }
                            else
                            {
                                // The database test runs before the in-file test, and only one of
                                // the two messages is recorded for a record.
                                if (contactEmails.Any(ce => ce == record.Email))
                                {
                                    validContact = false;
                                    failMessage += " The email is already in the database! ";
                                }
                                else if (emailsInFile.Contains(record.Email))
                                {
                                    validContact = false;
                                    failMessage += " The email is duplicated in the file! ";
                                }
                            }
                        }

                        if (validContact)
                        {
                            var nRow = dtImport.NewRow();
                            nRow["First Name"] = record.FirstName;
                            nRow["Last Name"] = record.LastName;
                            nRow["Email"] = record.Email;
                            nRow["Work"] = record.Work;
                            nRow["Cell"] = record.Cell;
                            nRow["Fax"] = record.Fax;
                            nRow["Notes"] = record.Notes;
                            nRow["Title"] = record.Title;
                            nRow["Address"] = record.Address;
                            nRow["City"] = record.City;
                            nRow["State"] = record.State;
                            nRow["Zip"] = record.Zip;
                            nRow["Group"] = record.Group;
                            nRow["Agent"] = record.Agent;
                            // The number stored in the row and the string added to SelectedRows
                            // come from the same value, which lets the repeater's checkboxes and
                            // ImportContacts find the row again.
                            nRow["RowNumber"] = rowNumber + 1;
                            dtImport.Rows.Add(nRow);
                            SelectedRows.Add((rowNumber + 1).ToString());

                            // Only accepted emails are recorded, so a rejected record does not
                            // block a later record with the same email.
                            emailsInFile.Add(record.Email);
                        }
                        else
                        {
                            var nRow = dtNoImport.NewRow();
                            nRow["First Name"] = record.FirstName;
                            nRow["Last Name"] = record.LastName;
                            nRow["Email"] = record.Email;
                            nRow["Work"] = record.Work;
                            nRow["Cell"] = record.Cell;
                            nRow["Fax"] = record.Fax;
                            nRow["Notes"] = record.Notes;
                            nRow["Title"] = record.Title;
                            nRow["Address"] = record.Address;
                            nRow["City"] = record.City;
                            nRow["State"] = record.State;
                            nRow["Zip"] = record.Zip;
                            nRow["Group"] = record.Group;
                            nRow["Agent"] = record.Agent;
                            nRow["Error"] = failMessage;
                            nRow["RowNumber"] = rowNumber + 1;
                            dtNoImport.Rows.Add(nRow);
                        }

                        rowNumber++;
                    }
                }
            }

            // Each table causes exactly one hook call: a show hook when it has rows, a hide hook
            // when it is empty.
            if (dtImport.Rows.Count > 0)
            {
                ImportDataCSVHasRows(dtImport);
            }
            else
            {
                HideImportPanel();
            }

            if (dtNoImport.Rows.Count > 0)
            {
                ImportDataCSVNoRows(dtNoImport);
            }
            else
            {
                HideNoImportPanel();
            }
        }

        /// <summary>
        /// Reads only the worksheet named Sheet1 through the Jet OLE DB provider, or the ACE
        /// provider for .xlsx files. RowNumber starts
        /// at 2 so it matches the spreadsheet row under a single header row.
        /// </summary>
        private void ImportDataXLS()
        {
            // Fresh tables again. The columns match the CSV path, so the same display hooks and
            // ImportContacts work for both sources.
            dtImport = new DataTable();
            dtImport.Columns.Add("First Name", typeof (string));
            dtImport.Columns.Add("Last Name", typeof (string));
            dtImport.Columns.Add("Email", typeof (string));
            dtImport.Columns.Add("Work", typeof (string));
            dtImport.Columns.Add("Cell", typeof (string));
            dtImport.Columns.Add("Fax", typeof (string));
            dtImport.Columns.Add("Notes", typeof (string));
            dtImport.Columns.Add("Title", typeof (string));
            dtImport.Columns.Add("Address", typeof (string));
            dtImport.Columns.Add("City", typeof (string));
            dtImport.Columns.Add("State", typeof (string));
            dtImport.Columns.Add("Zip", typeof (string));
            dtImport.Columns.Add("Group", typeof (string));
            dtImport.Columns.Add("Agent", typeof(string));
            dtImport.Columns.Add("RowNumber", typeof (int));

            var dtNoImport = new DataTable();
            dtNoImport.Columns.Add("First Name", typeof (string));
            dtNoImport.Columns.Add("Last Name", typeof (string));
            dtNoImport.Columns.Add("Email", typeof (string));
            dtNoImport.Columns.Add("Work", typeof (string));
            dtNoImport.Columns.Add("Cell", typeof (string));
            dtNoImport.Columns.Add("Fax", typeof (string));
            dtNoImport.Columns.Add("Notes", typeof (string));
            dtNoImport.Columns.Add("Title", typeof (string));
            dtNoImport.Columns.Add("Address", typeof (string));
            dtNoImport.Columns.Add("City", typeof (string));
            dtNoImport.Columns.Add("State", typeof (string));
            dtNoImport.Columns.Add("Zip", typeof (string));
            dtNoImport.Columns.Add("Group", typeof (string));
            dtNoImport.Columns.Add("Agent", typeof(string));
            dtNoImport.Columns.Add("Error", typeof (string));
            dtNoImport.Columns.Add("RowNumber", typeof (int));

            // The choice uses the extension as written: only ".xlsx" selects the ACE provider, and
            // every other extension reaching this method uses Jet.
            string excelConnectionString = Path.GetExtension(CsvFileFullName) == ".xlsx"
                ? "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + CsvFileFullName + ";Extended Properties=\"Excel 12.0 Xml;\";"
                : "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + CsvFileFullName + ";Extended Properties=Excel 8.0;";
            // A missing Sheet1 worksheet or provider makes Fill throw, and the catch in
            // btnUpload_Click handles it. The first sheet row supplies the column names used by
            // the row["..."] lookups below.
            var cmd = new OleDbDataAdapter("SELECT * FROM [Sheet1$]", excelConnectionString);
            var ds = new DataSet();
            cmd.Fill(ds, "ExcelInfo");
            DataTable schemaTable = ds.Tables["ExcelInfo"];

            SelectedRows.Clear();

            var emailsInFile = new ArrayList();

            int rowNumber = 2;
            foreach (DataRow row in schemaTable.Rows)
            {
                var validContact = true;
                // The provider returns DBNull rather than null for empty cells, so blank cells
                // are detected through their empty text.
                if (string.IsNullOrEmpty(row["First Name"].ToString()))
                    validContact = false;
                if (string.IsNullOrEmpty(row["Last Name"].ToString()))
                    validContact = false;
                if (row["Email"] == null)
                    validContact = false;
                else
                {
                    // The email is trimmed before the format, database and in-file checks, so
                    // stray spaces around a valid address do not reject it.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(row["Email"].ToString().Trim(),
                        @"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$"))
                        validContact = false;
                    else
                    {
                        // The database check runs one lookup per row, unlike the CSV path, which
                        // checks against a list loaded up front.
                        Contact contact = Contact.GetContactByEmail(CurrentSite.Id, row["Email"].ToString().Trim());
                        if (contact.Id != 0)
                            validContact = false;
                        else
                        {
                            if (emailsInFile.Contains(row["Email"].ToString().Trim()))
                                validContact = false;
                        }
                    }

                }
                // Every named column except Agent is read directly. A sheet without one of them
                // makes the DataRow indexer throw an ArgumentException, which ends the parse in
                // btnUpload_Click's catch.
                if (validContact)
                {
                    var nRow = dtImport.NewRow();
                    nRow["First Name"] = row["First Name"];
                    nRow["Last Name"] = row["Last Name"];
                    nRow["Email"] = row["Email"].ToString().Trim();
                    nRow["Work"] = row["Work"];
                    nRow["Cell"] = row["Cell"];
                    nRow["Fax"] = row["Fax"];
                    nRow["Notes"] = row["Notes"];
                    nRow["Title"] = row["Title"];
                    nRow["Address"] = row["Address"];
                    nRow["City"] = row["City"];
                    nRow["State"] = row["State"];
                    nRow["Zip"] = row["Zip"];
                    nRow["Group"] = row["Group"];
                    // The Agent column is copied when the spreadsheet has one.
                    if (schemaTable.Columns.Contains("Agent"))
                        nRow["Agent"] = row["Agent"];
                    nRow["RowNumber"] = rowNumber;
                    dtImport.Rows.Add(nRow);

                    // The trimmed value is recorded here, matching the duplicate test above.
                    emailsInFile.Add(row["Email"].ToString().Trim());

                    SelectedRows.Add((rowNumber).ToString());
                }
                else
                {
                    // For a rejected row the checks run again in the same order to build a
                    // message. Unlike the CSV path, one row can gather several messages, for
                    // example an empty first name plus a format error.
                    var failMessage = "";

                    var nRow = dtNoImport.NewRow();

                    // Empty names are stored as empty strings in the rejected table so the display
                    // shows blank cells and not DBNull.
                    if (string.IsNullOrEmpty(row["First Name"].ToString()))
                    {
                        nRow["First Name"] = "";
                        failMessage += " First Name is empty. ";
                    }
                    else
                        nRow["First Name"] = row["First Name"];

                    if (string.IsNullOrEmpty(row["Last Name"].ToString()))
                    {
                        nRow["Last Name"] = "";
                        failMessage += " Last Name is empty. ";
                    }
                    else
                        nRow["Last Name"] = row["Last Name"];

                    if (row["Email"] == null)
                    {
                        nRow["Email"] = "";
                        failMessage += " Email is empty. ";
                    }
                    else
                    {

                        // These message checks use the untrimmed email, unlike the validity checks
                        // above.
                        if (!System.Text.RegularExpressions.Regex.IsMatch(row["Email"].ToString(),
                            @"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$"))
                            failMessage += " The email in not in a correct format! ";
                        else
                        {
                            Contact contact = Contact.GetContactByEmail(CurrentSite.Id, row["Email"].ToString());
                            if (contact.Id != 0)
                                failMessage += " The email is already in the database! ";
                            else if (emailsInFile.Contains(row["Email"].ToString()))
                                failMessage += " The email is already in the excel! ";
                        }

                        // The raw cell value is shown, including any surrounding spaces.
                        nRow["Email"] = row["Email"];
                    }

                    nRow["Error"] = failMessage;
                    nRow["RowNumber"] = (rowNumber);
                    dtNoImport.Rows.Add(nRow);
                }
                rowNumber++;
            }

            // Same hooks as the CSV path, so the derived page cannot tell which file type was
            // read.
            if (dtImport.Rows.Count > 0)
            {
                ImportDataCSVHasRows(dtImport);
            }
            else
            {
                HideImportPanel();
            }

            if (dtNoImport.Rows.Count > 0)
            {
                ImportDataCSVNoRows(dtNoImport);
            }
            else
            {
                HideNoImportPanel();
            }
        }

        /// <summary>
        /// Returns the site's member list that GetMemberId searches.
        /// </summary>
        private List<RewriteMember> SiteMembers()
        {
            return MemberSite.ListForRewrite(SiteId);
        }

        /// <summary>
        /// Finds the member whose "FirstName LastName" matches the Agent text exactly, with one
        /// space and case-sensitive, and returns that member's MemberSiteId. For "Jo Park", a
        /// member with FirstName "Jo" and LastName "Park" matches. It returns null for an empty
        /// name, when the user lacks CanEdit access, or when nothing matches.
        /// </summary>
        private int? GetMemberId(string agentName, List<RewriteMember> siteMembers)
        {
            if (!(string.IsNullOrEmpty(agentName)))
            {
                if (HasAccess(PermissionLevel.CanEdit))
                {
                    // FirstOrDefault takes the first match when two members share a full name.
                    var selectedMember = siteMembers.Where(sm => sm.FirstName + " " + sm.LastName == agentName)
                        .FirstOrDefault();
                    if (selectedMember != null && selectedMember != null)
                    {
                        return selectedMember.MemberSiteId;
                    }

                }
            }

            return null;
        }

        /// <summary>
        /// Saves a contact with its phones, address, person, groups, activity and email for each
        /// dtImport row whose RowNumber is in SelectedRows. toAgent decides who gets rows with no
        /// matching Agent. It returns result, which starts true, and the button handlers clear the
        /// page when it is true.
        /// </summary>
        private bool ImportContacts(bool toAgent)
        {
            // The member list is read once and reused for every row's agent lookup.
            var siteMembers = MemberSite.ListForRewrite(SiteId);

            var result = true;

            var contactEmails = Contact.GetContactEmailsBySite(SiteId);

            foreach (DataRow row in dtImport.Rows)
            {
                // Unticked rows are skipped. Their RowNumber strings were removed from
                // SelectedRows by chkImport_CheckedChanged.
                if (SelectedRows.IndexOf(row["RowNumber"].ToString()) > -1)
                {

                    var contact = new Contact();

                    // hasAssignedAgent ends true only when contact.MemberSiteId has been set.
                    // Either GetMemberId found a member, which needs a non-empty Agent, or the
                    // logged-in member was used. This is what makes the MemberSiteId.Value reads
                    // in the group code below valid.
                    var hasAssignedAgent = !string.IsNullOrEmpty(row["Agent"].ToString());

                    var assignedMemberId = GetMemberId(row["Agent"].ToString(), siteMembers);

                    // With no matching agent, the import-to-agent button gives the contact to the
                    // logged-in member, and the plain import button leaves it unassigned.
                    if (assignedMemberId == null)
                    {
                        hasAssignedAgent = false;
                        if (LoggedMemberSite != null && toAgent)
                        {
                            contact.MemberSiteId = LoggedMemberSite.Id;
                            hasAssignedAgent = true;
                        }
                    }
                    else
                    {
                        contact.MemberSiteId = assignedMemberId;
                    }

                    // Each phone is saved even when its cell was empty, so every imported contact
                    // gets work, fax and mobile phone records.
                    var workPhone = new Phone();
                    {
                        workPhone.LocalNumber = row["Work"].ToString();
                        workPhone.PhoneType = PhoneType.WorkPhone;
                        Phone.SaveOrUpdate(workPhone);
                    }
                    var faxPhone = new Phone();
                    {
                        faxPhone.LocalNumber = row["Fax"].ToString();
                        faxPhone.PhoneType = PhoneType.FaxPhone;
                        Phone.SaveOrUpdate(faxPhone);
                    }
                    var cellPhone = new Phone();
                    {
                        cellPhone.LocalNumber = row["Cell"].ToString();
                        cellPhone.PhoneType = PhoneType.MobilePhone;
                        Phone.SaveOrUpdate(cellPhone);
                    }
                    var address = new Address();
                    {
                        address.StreetName = row["Address"].ToString();
                        address.City = row["City"].ToString();
                        address.StateOrProvince = row["State"].ToString();
                        address.Zip = row["Zip"].ToString();
                        Address.SaveOrUpdate(address);
                    }
                    // The link rows below read the Id values after these saves, so each save has
                    // to stay ahead of the rows that refer to it.
                    var person = new Person();
                    {
                        person.FirstName = row["First Name"].ToString();
                        person.LastName = row["Last Name"].ToString();
                        person.PersonalTitle = row["Title"].ToString();
                        Person.SaveOrUpdate(person);
                    }
                    // The phone, address and email links below use this object's Id as their
                    // PersonId, while the contact uses person.Id.
                    var contactablePerson = new ContactablePerson();
                    {
                        contactablePerson.SiteId = CurrentSite.Id;
                        contactablePerson.PersonId = person.Id;
                        contactablePerson.Save();
                    }
                    var contactablePhone1 = new PersonPhone();
                    {
                        contactablePhone1.PhoneId = workPhone.Id;
                        contactablePhone1.PersonId = contactablePerson.Id;
                        PersonPhone.SaveOrUpdate(contactablePhone1);
                    }
                    var contactablePhone2 = new PersonPhone();
                    {
                        contactablePhone2.PhoneId = cellPhone.Id;
                        contactablePhone2.PersonId = contactablePerson.Id;
                        PersonPhone.SaveOrUpdate(contactablePhone2);
                    }
                    var contactablePhone3 = new PersonPhone();
                    {
                        contactablePhone3.PhoneId = faxPhone.Id;
                        contactablePhone3.PersonId = contactablePerson.Id;
                        PersonPhone.SaveOrUpdate(contactablePhone3);
                    }
                    var contactableAddress = new PersonAddress();
                    {
                        contactableAddress.AddressId = address.Id;
                        contactableAddress.PersonId = contactablePerson.Id;
                        PersonAddress.SaveOrUpdate(contactableAddress);
                    }
                    // Contacts from both CSV and Excel files are tagged with the ExcelFile upload
                    // source.
                    contact.UploadSource = (int) ContactUploadSource.ExcelFile;

                    if (!string.IsNullOrEmpty(row["Group"].ToString()))
                    {
                        var groups = row["Group"].ToString();
                        // Group names split on commas and semicolons and are not trimmed.
                        // "Buyers;VIP" gives "Buyers" and "VIP", but "Buyers, VIP" gives "Buyers"
                        // and " VIP".
                        groups.Split(new char[] {',', ';'}).ToList().ForEach(g =>
                        {
                            ContactGroup contactGroup = null;
                            // A contact with an agent looks up groups owned by that member, and
                            // one without looks up site-level groups. A group missing from that
                            // lookup is built in memory with the same scope.
                            if (hasAssignedAgent)
                                contactGroup = ContactGroup.GetByName(g, SiteId, contact.MemberSiteId.Value);
                            else
                                contactGroup = ContactGroup.GetByName(g, SiteId);

                            if (contactGroup == null)
                            {
                                contactGroup = Factory<calviNoDataContext>.GetNewEntity<ContactGroup, int>();
                                contactGroup.Name = g;
                                if (hasAssignedAgent)
                                    contactGroup.MemberSiteId = contact.MemberSiteId.Value;
                                contactGroup.DateCreated = DateTime.Now;
                                contactGroup.SiteId = SiteId;
                            }

                            var cgc = new ContactGroupContact();
                            cgc.Contact = contact;
                            cgc.ContactGroup = contactGroup;
                        });
                    }
                    // These fields are set after the group code because they do not affect it, and
                    // before Save, which stores them.
                    contact.SiteId = CurrentSite.Id;
                    contact.PersonId = person.Id;
                    contact.ContactNotes = row["Notes"].ToString();
                    contact.RegistrationDate = DateTime.Now;
                    contact.VisitDate = DateTime.Now;
                    contact.LastActivity = DateTime.Now;
                    // Every imported contact starts with one pending system activity, whose
                    // description and short name come from the same resource string.
                    contact.ContactActivities.Add(new ContactActivity
                    {
                        Status = ActivityStatus.Pending,
                        ActivityDate = DateTime.Now,
                        ActivityType = ContactActivityType.System,
                        Contact = contact,
                        ActivityDescription = syriVoResourceManager.GetString("Admin_Contacts", "Added_by_Broker"),
                        ShortName = syriVoResourceManager.GetString("Admin_Contacts", "Added_by_Broker")
                    });
                    // The contact is saved before the email record, because the generated address
                    // below needs contact.Id.
                    contact.Save();

                    Email email = new Email();
                    email.EmailAddres = row["Email"].ToString();

                    if (string.IsNullOrEmpty(email.EmailAddres) || "Autogenerated".Equals(email.EmailAddres))
                        email.EmailAddres = string.Format("{0}@temporaryemail.tmp", contact.Id);

                    Email.SaveOrUpdate(email);
                    var du1 = new PersonEmail();
                    du1.EmailId = email.Id;
                    du1.PersonId = contactablePerson.Id;
                    PersonEmail.SaveOrUpdate(du1);
                }
            }
            return result;
        }

        /// <summary>
        /// Imports the selected rows, giving contacts without a matching agent to the logged-in
        /// member.
        /// </summary>
        protected void btnImportToAgent_Click(object sender, EventArgs e)
        {
            if (ImportContacts(true))
            {
                ClearAfterImport();
                // Replacing the session table leaves nothing for a repeated click to import again.
                dtImport = new DataTable();
                ScriptManager.RegisterStartupScript(Page, GetType(), "open", "alert('Import succeeded!');", true);
            }
        }

        /// <summary>
        /// Imports the selected rows and leaves contacts without a matching agent unassigned.
        /// </summary>
        protected void btnImport_Click(object sender, EventArgs e)
        {
            if (ImportContacts(false))
            {
                ClearAfterImport();
                dtImport = new DataTable();
                ScriptManager.RegisterStartupScript(Page, GetType(), "open", "alert('Import succeeded!');", true);
            }
        }

        /// <summary>
        /// Maps CSV headers to ImportContact. The two name columns are mapped by their spaced
        /// headers, and the rest use the property name as the header.
        /// </summary>
        private sealed class ImportContactMap : CsvHelper.Configuration.ClassMap<ImportContact>
        {
            public ImportContactMap()
            {
                Map(m => m.FirstName).Name("First Name");
                Map(m => m.LastName).Name("Last Name");
                Map(m => m.Email);
                Map(m => m.Work);
                Map(m => m.Cell);
                Map(m => m.Fax);
                Map(m => m.Notes);
                Map(m => m.Title);
                Map(m => m.Address);
                Map(m => m.City);
                Map(m => m.State);
                Map(m => m.Zip);
                Map(m => m.Group);
                Map(m => m.Agent);
            }
        }

        /// <summary>
        /// One CSV record as read by CsvHelper. All fields are strings, and ImportDataCSV copies
        /// them into dtImport.
        /// </summary>
        private class ImportContact
        {
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Email { get; set; }
            public string Work { get; set; }
            public string Cell { get; set; }
            public string Fax { get; set; }
            public string Notes { get; set; }
            public string Title { get; set; }
            public string Address { get; set; }
            public string City { get; set; }
            public string State { get; set; }
            public string Zip { get; set; }
            public string Group { get; set; }
            public string Agent { get; set; }
        }

        /// <summary>
        /// Marks each repeater checkbox with its row number and ticks it when that number is in
        /// SelectedRows, so after rebinding the boxes match the selection.
        /// </summary>
        protected void rptImport_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item
                || e.Item.ItemType == ListItemType.AlternatingItem
                || e.Item.ItemType == ListItemType.SelectedItem)
            {
                Control chkImport = e.Item.FindControl("chkImport");
                // The bound item must expose RowNumber, which both import tables supply.
                string rowNumber = DataBinder.Eval(e.Item.DataItem, "RowNumber").ToString();
                // The test skips items whose template has no chkImport checkbox.
                if (chkImport is CheckBox)
                {
                    ((CheckBox) chkImport).Attributes.Add("RowNumber", rowNumber);
                    ((CheckBox)chkImport).Checked = SelectedRows.IndexOf(rowNumber) > -1;
                }
            }
        }

        /// <summary>
        /// Keeps SelectedRows in step with the checkbox the user changed, using the row number
        /// stored on it during data binding.
        /// </summary>
        protected void chkImport_CheckedChanged(object sender, EventArgs e)
        {
            var rowNumber = ((CheckBox)sender).Attributes["RowNumber"];
            if (((CheckBox)sender).Checked)
                SelectedRows.Add(rowNumber);
            else
                SelectedRows.Remove(rowNumber);
        }
    }
}
