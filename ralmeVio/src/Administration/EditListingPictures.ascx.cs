namespace ralmeVio.Administration
{
    using CMS;
    using CMS.Data.Entities;
    using DataCore;
    using darrenjohnstone.net.FileUpload;
    using Data.Entities;
    using Data;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Configuration;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Web;

    /// <summary>
    /// Editing the listing pictures.
    /// </summary>
    public partial class EditListingPictures : AdministrationEditListings
    {
        /// <summary>
        /// Gets the media URL base.
        /// </summary>
        /// <value>
        /// The media URL base.
        /// </value>
        private string MediaUrlBase { get { return ConfigurationManager.AppSettings["FilesUrlBase"] + "Get{0}.ashx?FileId={1}"; } }

        /// <summary>
        /// Gets the current pictures.
        /// </summary>
        /// <value>
        /// The current pictures.
        /// </value>
        private List<LocalPicture> CurrentPictures
        {
            get
            {
                // The list lives in view state so the selection and weights survive postbacks;
                // LocalPicture is marked Serializable for that reason.
                if (ViewState["CurrentPictures"] == null) { ViewState["CurrentPictures"] = new List<LocalPicture>(); }
                List<LocalPicture> _lp = (List<LocalPicture>)ViewState["CurrentPictures"];
                return _lp;
            }
        }

        /// <summary>
        /// Gets the selected picture.
        /// </summary>
        /// <value>
        /// The selected picture.
        /// </value>
        private LocalPicture SelectedPicture { get { return CurrentPictures.SelectedPicture(); } }

        /// <summary>
        /// Occurs when [submit].
        /// </summary>
        public event EventHandler Submit;

        /// <summary>
        /// Called when [submit].
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected virtual void OnSubmit(EventArgs e)
        {
            if (Submit != null) { Submit(this, e); }
        }

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            DJFileUpload fU = (DJFileUpload)FindControl("fuNewPicture");
            fU.InvalidExtensionMessage = syriVoResourceManager.GetString("Admin_PageValidator", "Please select an image file(.jpg,.gif,.png,.jpeg)!");
            fU.RequiredMessage = syriVoResourceManager.GetString("Admin_PageValidator", "SelectaPicture");

            // A request without a listing is refused before any pictures are loaded.
            if (ListingId == 0) { InvalidRequestOrAccessDenied(); }
            if (!IsPostBack) { LoadPictures(); BindPictures(); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can change imported pictures.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can change imported pictures; otherwise, <c>false</c>.
        /// </value>
        private bool CanChangeImportedPictures
        {
            get
            {
                bool temp = false;
                string tempString = Setting.SiteSettings(SiteId).Key("CanChangeImportedPictures");
                // A missing or unparsable setting means imported pictures stay locked.
                if (!string.IsNullOrEmpty(tempString) && bool.TryParse(tempString, out temp)) { return temp; } else { return false; }
            }
        }

        /// <summary>
        /// Loads the pictures.
        /// </summary>
        private void LoadPictures()
        {
            // Only pictures of this site or with no site at all are shown; other media types and
            // other sites' media are left out.
            IEnumerable<ListingMedia> pictures = from lm in CurrentListing.ListingMedias
                                                 where lm.Media.MediaType.Equals(MediaType.Picture) && (!lm.Media.SiteId.HasValue || lm.Media.SiteId.Equals(SiteId))
                                                 select lm;

            // Clear and refill in place rather than replace, because the property getter always
            // hands back the view-state list.
            CurrentPictures.Clear();
            CurrentPictures.AddRange(
                from lm in pictures
                select new LocalPicture
                {
                    Id = lm.Id,
                    Src = string.Format("{0}GetResizedImage.ashx?Width=320&url={1}", ConfigurationManager.AppSettings["FilesUrlBase"], Server.UrlDecode(lm.Media.MediaUrl)),
                    Description = lm.Media.MediaDescription,
                    Weight = lm.ListingMediaOrder ?? 0,
                    IsMainPicture = lm.Media.IsMainPicture ?? false,
                    CanBeChanged = lm.Media.MediaSource.Equals(MediaSource.Upload),
                    ResourceId = lm.Media.ResourceId ?? 0,
                    ShowOnline = lm.ShowOnline
                });
            // Without this no picture is selected and SelectedPicture returns an empty placeholder
            // with Id 0.
            CurrentPictures.SelectMain();
        }

        /// <summary>
        /// Binds the pictures.
        /// </summary>
        private void BindPictures()
        {
            Repeater rptPictures = FindControl("rptPictures") as Repeater;
            // The repeater shows pictures by weight, while the list itself keeps load order.
            rptPictures.DataSource = CurrentPictures.OrderBy(cp => cp.Weight);
            rptPictures.DataBind();

            // Must run after binding so the detail panel and buttons reflect the current
            // selection.
            SelectPicture();
        }

        /// <summary>
        /// Handles the Command event of the lnkSelect control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CommandEventArgs"/> instance containing the event data.</param>
        protected void lnkSelect_Command(object sender, CommandEventArgs e)
        {
            long pictureId;
            if (long.TryParse(e.CommandArgument.ToString(), out pictureId)) { CurrentPictures.SelectPicture(pictureId); BindPictures(); }
        }

        #region Button Actions
        /// <summary>
        /// Handles the Click event of the butChangeDescription control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void butChangeDescription_Click(object sender, EventArgs e)
        {
            SelectedPicture.Description = Web.Extensions.GetValue<string>("txtDescription", this);

            Data.Entities.ListingMedia.UpdateDescription(SelectedPicture.Description, SelectedPicture.Id);

            BindPictures();
        }

        /// <summary>
        /// Handles the Click event of the butMoveForward control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void butMoveForward_Click(object sender, EventArgs e)
        {
            // IsFirst compares by Id, so moving the first picture forward is a no-op.
            if (CurrentPictures.IsFirst(SelectedPicture)) { return; }

            // Finds the nearest changeable picture before the selected one, skipping imported
            // ones; weights are swapped with it.
            LocalPicture lpReplace = CurrentPictures.FirstForwardAvailableWeight(SelectedPicture);
            int currentWeigth = SelectedPicture.Weight;
            // With no changeable picture ahead, the selected picture keeps its own weight and only
            // that weight is saved again.
            if (lpReplace != null)
            {
                currentWeigth = lpReplace.Weight;
                lpReplace.Weight = SelectedPicture.Weight;
                Data.Entities.ListingMedia.UpdateWeight(lpReplace.Weight, lpReplace.Id);
            }
            
            SelectedPicture.Weight = currentWeigth;
            Data.Entities.ListingMedia.UpdateWeight(SelectedPicture.Weight, SelectedPicture.Id);

            BindPictures();
        }

        /// <summary>
        /// Handles the Click event of the butMoveBackward control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void butMoveBackward_Click(object sender, EventArgs e)
        {
            if (CurrentPictures.IsLast(SelectedPicture)) { return; }

            // Mirror of the forward move: nearest changeable picture after the selected one.
            LocalPicture lpReplace = CurrentPictures.FirstBackwardAvailableWeight(SelectedPicture);
            int currentWeigth = SelectedPicture.Weight;
            if (lpReplace != null)
            {
                currentWeigth = lpReplace.Weight;
                lpReplace.Weight = SelectedPicture.Weight;
                Data.Entities.ListingMedia.UpdateWeight(lpReplace.Weight, lpReplace.Id);
            }
            
            SelectedPicture.Weight = currentWeigth;
            Data.Entities.ListingMedia.UpdateWeight(SelectedPicture.Weight, SelectedPicture.Id);

            BindPictures();
        }

        /// <summary>
        /// Handles the Click event of the butDelete control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void butDelete_Click(object sender, EventArgs e)
        {
            // The resource is deleted only if the listing actually dropped the picture. Reloading
            // afterwards selects the main picture again.
            if (CurrentListing.RemovePicture(SelectedPicture.Id)) { ralmeVio.CMS.Data.Entities.Resource.DelResource(SelectedPicture.ResourceId); }
            LoadPictures();
            BindPictures();
        }

        /// <summary>
        /// Handles the Click event of the butShowOnline control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void butShowOnline_Click(object sender, EventArgs e)
        {
            // The cached flag is flipped before the save; if the save reports failure, the list is
            // not reloaded and keeps the flipped value.
            SelectedPicture.ShowOnline = !SelectedPicture.ShowOnline;

            if (CurrentListing.ChangePictureVisibilty(SelectedPicture.Id, SelectedPicture.ShowOnline))
            {
                LoadPictures();
                BindPictures();
            }            
        }
        #endregion

        /// <summary>
        /// Uploads the file.
        /// </summary>
        /// <param name="uploadedFile">The uploaded file.</param>
        private void UploadFile(Resource uploadedFile)
        {
            DJUploadController fileController = DJUploadController.GetController(Page);

            // Only files posted through the fuNewPicture control are taken, matched by field name
            // or upload control id.
            var uploadedFiles = fileController.Status.UploadedFiles.Where(uf => uf.HeaderItems.Where(hi => (hi.Key.Equals("name") && hi.Value.Contains("fuNewPicture")) || (hi.Key.Equals("DJFileUploadID") && hi.Value.Contains("fuNewPicture"))).Any());

            foreach (var uF in uploadedFiles)
            {
                int identifier = 0;

                // A non-numeric identifier becomes 0 and the file is skipped.
                try { identifier = Convert.ToInt32(uF.Identifier); } catch { identifier = 0; }
                if (identifier != 0)
                {
                    try
                    {
                        Files.Data.Entities.UploadedFile upFile = Files.Data.Entities.UploadedFile.GetById(identifier);
                        if (upFile != null)
                        {
                            // Create resource
                            uploadedFile.Size = upFile.FileContents.Length;
                            uploadedFile.FileName = upFile.FileName;
                            uploadedFile.MimeType = upFile.ContentType;
                            uploadedFile.ContentType = uploadedFile.FileContentType(upFile.ContentType);
                            uploadedFile.Uploaded = DateTime.Now;
                            uploadedFile.UploadedById = AdministrationModule.CurrentUser.CurrentUser.Id;
                            uploadedFile.FileContent = upFile.FileContents;
                            // The same resource is overwritten for each matching file, so with
                            // several files the last one wins.
                            uploadedFile.Save();

                            // Delete old file
                            upFile.Delete();
                        }
                    }
                    catch (Exception ex) { ex.Error(); throw; }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the butAddNew control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void butAddNew_Click(object sender, EventArgs e)
        {
            Resource r = Factory<Files.DataContext.FilesDataContext>.GetNewEntity<Resource, int>();

            #region Upload resource
            // The per-site Listings root category is created on first upload, locked, and holds
            // one subfolder per listing name.
            CMS.Data.Entities.ResourceCategory rc = CMS.Data.Entities.ResourceCategory.SelResourceCategoryByType(CMS.ResourceCategoryTypes.Listings, SiteId);
            if (rc == null)
            {
                rc = Factory<CMS.Data.DataContext.DataCMSDataContext>.GetNewEntity<CMS.Data.Entities.ResourceCategory, int>();
                rc.CategoryType = CMS.CategoryType.Listings;
                rc.CategoryName = "Listings";
                rc.IsLocked = true;
                rc.SiteId = SiteId;
                rc.CreatedById = AdministrationModule.CurrentUser.CurrentUser.Id;
            }

            // Subfolders are matched by listing name, so renaming a listing starts a new folder.
            CMS.Data.Entities.ResourceCategory folder =
                (from s in rc.Subfolders where s.CategoryName.Equals(CurrentListing.ListingName) select s).Take(1).SingleOrDefault();
            if (folder == null)
            {
                folder = Factory<CMS.Data.DataContext.DataCMSDataContext>.GetNewEntity<CMS.Data.Entities.ResourceCategory, int>();
                folder.CategoryType = CMS.CategoryType.Listings;
                folder.CategoryName = CurrentListing.ListingName;
                folder.RootFolder = rc;
                folder.IsLocked = true;
                folder.SiteId = SiteId;
                folder.CreatedById = AdministrationModule.CurrentUser.CurrentUser.Id;
            }

            r.ResourceCategory = folder;

            // The upload must run before the media is built, since Id, ContentType and FileName
            // come from the saved resource.
            UploadFile(r);
            #endregion

            ListingMedia media = new ListingMedia();
            media.Listing = CurrentListing;

            Media lMedia = new ralmeVio.Data.Entities.Media();
            lMedia.IsMainPicture = false;
            lMedia.ResourceId = r.Id;
            lMedia.SiteId = SiteId;
            lMedia.MediaType = MediaType.Picture;
            lMedia.MediaSource = MediaSource.Upload;
            lMedia.MediaDescription = Web.Extensions.GetValue<string>("txtDescription", this);
            lMedia.MediaFileName = Path.GetFileName(r.FileName);
            lMedia.MediaUrl = string.Format(MediaUrlBase, r.ContentType, r.Id);

            media.ShowOnline = true;

            // The first picture of a listing becomes the main picture.
            if (CurrentPictures.Count.Equals(0)) { lMedia.IsMainPicture = true; }
            media.Media = lMedia;

            // Selects the next available weight.
            int? nextWeight = (from lmMax in CurrentListing.ListingMedias select lmMax.ListingMediaOrder).Max();
            // New pictures go last: with orders 1, 2 and 5 the new one gets 6; with none set it
            // gets 1.
            media.ListingMediaOrder = nextWeight.HasValue ? nextWeight.Value + 1 : 1;
            // No existing order means no prior media, so this picture is made main.
            if (!nextWeight.HasValue) { media.Media.IsMainPicture = true; }
            

            media.Save();
            LoadPictures();
            // Reloading rebuilds the list, so the new picture is selected after the load, not
            // before.
            CurrentPictures.SelectPicture(media.Id);
            BindPictures();
            OnSubmit(e);
        }

        /// <summary>
        /// Handles the Click event of the butChangeExistent control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void butChangeExistent_Click(object sender, EventArgs e)
        {
            Resource r = Resource.GetById(SelectedPicture.ResourceId);
            UploadFile(r);

            // Single throws if the selected picture no longer belongs to the listing.
            ListingMedia lm = CurrentListing.ListingMedias.Where(lms => lms.Id.Equals(SelectedPicture.Id)).Single();
            lm.Media.MediaUrl = string.Format(MediaUrlBase, r.ContentType, r.Id);
            // Replacing an imported picture turns it into an upload, which unlocks its other
            // buttons.
            lm.Media.MediaSource = MediaSource.Upload;
            lm.Save();

            LoadPictures();
            CurrentPictures.SelectPicture(lm.Id);
            BindPictures();
            OnSubmit(e);
        }

        /// <summary>
        /// Handles the Click event of the butSetAsDefault control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void butSetAsDefault_Click(object sender, EventArgs e)
        {
            // Removing the default.
            foreach (ListingMedia lm in
                from lm in CurrentListing.ListingMedias where lm.Media.MediaType.Equals(MediaType.Picture) && (!lm.Media.SiteId.HasValue || lm.Media.SiteId.Equals(SiteId)) select lm)
            {
                // Every visible picture is touched so exactly one stays main.
                lm.Media.IsMainPicture = lm.Id.Equals(SelectedPicture.Id);
            }

            // One submit saves all the main-picture flags together.
            ralmeVio.DataCore.Factory<ralmeVio.Data.DataContext.calviNoDataContext>.SubmitChanges();
            LoadPictures();
            BindPictures();
        }

        /// <summary>
        /// Shows the details of the selected picture.
        /// </summary>
        private void SelectPicture() 
        {
            // With nothing selected the placeholder has no Src, so a blank image is shown.
            Web.Extensions.SetValue<string>("mainImage", this, string.IsNullOrEmpty(SelectedPicture.Src) ? "../../images/white.jpg" : SelectedPicture.Src);
            Web.Extensions.SetValue<string>("lblTitle", this, SelectedPicture.Description);
            Web.Extensions.SetValue<string>("txtDescription", this, SelectedPicture.Description);
            Web.Extensions.SetValue<int>("lblWeight", this, SelectedPicture.Weight);

            Control c;

            c = FindControl("butChangeExistent");
            ((Button)c).Enabled = SelectedPicture.CanBeChanged || CanChangeImportedPictures;

            c = FindControl("butChangeDescription");
            ((Button)c).Enabled = SelectedPicture.CanBeChanged || CanChangeImportedPictures;

            c = FindControl("butMoveForward");
            ((Button)c).Enabled = SelectedPicture.CanBeChanged;

            c = FindControl("butMoveBackward");
            ((Button)c).Enabled = SelectedPicture.CanBeChanged;

            c = FindControl("butDelete");
            ((Button)c).Enabled = SelectedPicture.CanBeChanged;

            c = FindControl("butSetAsDefault");
            ((Button)c).Enabled = !SelectedPicture.IsMainPicture;

            c = FindControl("butShowOnline");
            Button btnShow = c as Button;
            if (btnShow != null)
            {
                if (SelectedPicture != null)
                {
                    if (SelectedPicture.ShowOnline) { btnShow.Text = syriVoResourceManager.GetString("Admin_EditListing", "Hide"); }
                    else { btnShow.Text = syriVoResourceManager.GetString("Admin_EditListing", "Show"); }
                }
            }
        }
    }

    /// <summary>
    /// Locla picutre implementation.
    /// </summary>
    [Serializable]
    class LocalPicture
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public long Id { get; set; }
        /// <summary>
        /// Gets or sets the resource id.
        /// </summary>
        /// <value>
        /// The resource id.
        /// </value>
        public int ResourceId { get; set; }
        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        public string Src { get; set; }
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }
        /// <summary>
        /// Gets or sets the weight.
        /// </summary>
        /// <value>
        /// The weight.
        /// </value>
        public int Weight { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is main picture.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is main picture; otherwise, <c>false</c>.
        /// </value>
        public bool IsMainPicture { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance can be changed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can be changed; otherwise, <c>false</c>.
        /// </value>
        public bool CanBeChanged { get; set; }
        public bool ShowOnline { get; set; }

        /// <summary>
        /// Determines whether the specified picture has the same id as this instance.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public bool Equals(LocalPicture obj) { return this.Equals(obj.Id); }
        /// <summary>
        /// Determines whether the specified id is the id of this instance.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public bool Equals(long obj) { return obj.Equals(Id); }
    }

    /// <summary>
    /// Extension methods for the editing pictures.
    /// </summary>
    static class Extenssion
    {
        /// <summary>
        /// Selects the picture.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="select">The select.</param>
        public static void SelectPicture(this List<LocalPicture> root, LocalPicture select) { root.SelectPicture(select.Id); }
        /// <summary>
        /// Selects the picture.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="selectId">The select id.</param>
        public static void SelectPicture(this List<LocalPicture> root, long selectId)
        {
            // Selecting clears every other selection, so at most one picture is selected.
            foreach (LocalPicture l in root) { l.IsSelected = l.Equals(selectId); }
        }
        /// <summary>
        /// Gets the element at weight.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="weight">The weight.</param>
        /// <returns></returns>
        public static LocalPicture ElementAtWeight(this List<LocalPicture> root, int weight) { LocalPicture temp = (from lp in root where lp.Weight.Equals(weight) select lp).Take(1).SingleOrDefault(); return temp != null ? temp : null; }
        /// <summary>
        /// Determines whether the specified root is first.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="select">The select.</param>
        /// <returns>
        ///   <c>true</c> if the specified root is first; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsFirst(this List<LocalPicture> root, LocalPicture select) { return (from lp in root orderby lp.Weight select lp).Take(1).SingleOrDefault().Equals(select); }
        /// <summary>
        /// Determines whether the specified root is last.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="select">The select.</param>
        /// <returns>
        ///   <c>true</c> if the specified root is last; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsLast(this List<LocalPicture> root, LocalPicture select) { return (from lp in root orderby lp.Weight descending select lp).Take(1).SingleOrDefault().Equals(select); }
        /// <summary>
        /// Firsts the forward available weight.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="select">The select.</param>
        /// <returns></returns>
        public static LocalPicture FirstForwardAvailableWeight(this List<LocalPicture> root, LocalPicture select) 
        {
            // Keeps the last changeable weight seen before the selected one, which is the nearest
            // one ahead of it.
            int? weight = null;

            foreach (LocalPicture lp in (from lp in root orderby lp.Weight select lp))
            {
                if (lp.Equals(select)) { break; }
                if (lp.CanBeChanged) { weight = lp.Weight; }
            }

            // Weights are looked up again by value; if two pictures share a weight, the first in
            // load order is returned.
            LocalPicture local = weight.HasValue ? ElementAtWeight(root, weight.Value) : null;
            return local;
        }
        /// <summary>
        /// Firsts the backward available weight.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="select">The select.</param>
        /// <returns></returns>
        public static LocalPicture FirstBackwardAvailableWeight(this List<LocalPicture> root, LocalPicture select)
        {
            int? weight = null;

            foreach (LocalPicture lp in (from lp in root orderby lp.Weight descending select lp))
            {
                if (lp.Equals(select)) { break; }
                if (lp.CanBeChanged) { weight = lp.Weight; }
            }

            LocalPicture local = weight.HasValue ? ElementAtWeight(root, weight.Value) : null;
            return local;
        }

        /// <summary>
        /// Selects the main.
        /// </summary>
        /// <param name="root">The root.</param>
        public static void SelectMain(this List<LocalPicture> root)
        {
            bool hasMain = false;
            foreach (LocalPicture cp in root)
            {
                if (cp.IsMainPicture)
                {
                    root.SelectPicture(cp);
                    hasMain = true;
                    break;
                }
            }

            // With no main picture the first in load order is selected, which may not be the
            // lowest weight.
            if (!hasMain && root.Count > 0) { root.SelectPicture(root.ElementAt(0)); }
        }
        /// <summary>
        /// Gets the selected picture.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <returns></returns>
        public static LocalPicture SelectedPicture(this List<LocalPicture> root)
        {
            LocalPicture local = (from sp in root where sp.IsSelected select sp).Take(1).SingleOrDefault();
            // Callers may rely on a non-null result; the placeholder has Id 0 and default values.
            if (local == null) { local = new LocalPicture(); }
            return local;
        }
    }
}
