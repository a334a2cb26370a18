/*
 * Page logic behind the listing editor's add-new-towns and request-new-town popups.
 * lnkAddNewTowns_Click fills a repeater with the eligible city names for the region chosen in
 * ddlRegion and opens the mpeNewTowns popup. lnkAddSelectedTowns_Click inserts each checked town
 * for the site, emails a notice, and rebinds the town dropdown and zip list through the
 * BindDropDownFromAux and BindRadioButtonListFromAux helpers. The request handler only emails the
 * typed town name. Controls are looked up by id on every postback, and each handler does nothing
 * unless all the controls it needs are found.
 */
using AjaxControlToolkit;
using ralmeVio.Administration;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Components.Geocoding;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ralmeVio.Administration
{
   public class AddNewTowns : AdministrationEditListings
   {
      /// <summary>
      /// The public overloads take a control id, resolve it with this.FindControl and pass it to
      /// the private overload. A missing id, or a control of another type, is silently ignored.
      /// </summary>
      public void BindDropDownFromAux<T>( String resourceType, String ddlToBindTo )
         where T : Aux
      {
         Control ddlControl = this.FindControl( ddlToBindTo );
         if ( ddlControl != null && ddlControl is DropDownList )
         {
            this.BindDropDownFromAux<T>( resourceType, ( DropDownList ) ddlControl );
         }
      }
      private void BindDropDownFromAux<T>( String resourceType, DropDownList ddlToBindTo )
         where T : Aux
      {
         // Passing null with SiteId lists the site's entries of type T. Each item shows the text
         // localized under resourceType with the entity name as key, while its value stays the raw
         // name.
         IEnumerable<T> list = Aux.List<T>( null, SiteId );
         ddlToBindTo.Items.Clear();
         ddlToBindTo.Items.AddRange( list.Select( l => new ListItem( syriVoResourceManager.GetString( resourceType, l.Name ), l.Name ) ).ToArray() );
         // The blank item is inserted after the range so it lands at index 0, giving the dropdown
         // an empty choice.
         ddlToBindTo.Items.Insert( 0, new ListItem( "", "" ) );
      }
      public void BindDropDownFromAux<T>( String resourceType, String ddlToBindTo, int parentId )
         where T : Aux
      {
         Control ddlControl = this.FindControl( ddlToBindTo );
         if ( ddlControl != null && ddlControl is DropDownList )
         {
            this.BindDropDownFromAux<T>( resourceType, ( DropDownList ) ddlControl, parentId );
         }
      }

      private void BindDropDownFromAux<T>( String resourceType, DropDownList ddlToBindTo, int parentId )
         where T : Aux
      {
         // Entries here are listed by parent id, and both text and value are the localized name. A
         // value selected from this overload is therefore not the raw entity name, unlike in the
         // site-wide overload.
         IEnumerable<T> list = Aux.List<T>( parentId );
         ddlToBindTo.Items.Clear();
         ddlToBindTo.Items.AddRange( list.Select( l => new ListItem( syriVoResourceManager.GetString( resourceType, l.Name ), syriVoResourceManager.GetString( resourceType, l.Name ) ) ).ToArray() );
         ddlToBindTo.Items.Insert( 0, new ListItem( "", "" ) );
      }

      public void BindCheckboxListFromAux<T>( String resourceType, String chkToBindTo )
         where T : Aux
      {
         Control chkControl = this.FindControl( chkToBindTo );
         if ( chkControl != null && chkControl is CheckBoxList )
         {
            this.BindCheckboxListFromAux<T>( resourceType, ( CheckBoxList ) chkControl );
         }
      }

      private void BindCheckboxListFromAux<T>( String resourceType, CheckBoxList chkToBindTo )
         where T : Aux
      {
         // Lists the site-wide entries like the dropdown overload, but fills the check boxes
         // through DataSource and DataBind.
         IEnumerable<T> list = Aux.List<T>( null, SiteId );
         chkToBindTo.Items.Clear();
         chkToBindTo.DataSource = list.Select( l => new ListItem( syriVoResourceManager.GetString( resourceType, l.Name ), l.Name ) ).ToArray();
         chkToBindTo.DataBind();
      }

      public void BindRadioButtonListFromAux<T>( String resourceType, String chkToBindTo, int parentId )
          where T : Aux
      {
         Control chkControl = this.FindControl( chkToBindTo );
         if ( chkControl != null && chkControl is RadioButtonList )
         {
            this.BindRadioButtonListFromAux<T>( resourceType, ( RadioButtonList ) chkControl, parentId );
         }
      }

      private void BindRadioButtonListFromAux<T>( String resourceType, RadioButtonList chkToBindTo, int parentId )
         where T : Aux
      {
         IEnumerable<T> list = Aux.List<T>( parentId );
         chkToBindTo.Items.Clear();
         chkToBindTo.Items.AddRange( list.Select( l => new ListItem( syriVoResourceManager.GetString( resourceType, l.Name ), l.Name ) ).ToArray() );
         // Above ten entries the list spreads into Count/10 columns, using integer division: 25
         // zips give 2 columns and 35 give 3. With ten or fewer, RepeatColumns keeps whatever
         // value it already had.
         if ( list.Count() > 10 )
            chkToBindTo.RepeatColumns = list.Count() / 10;
      }

      protected void lnkAddNewTowns_Click( object sender, EventArgs e )
      {
         // ddlRegion is searched across the whole page, while the popup controls are looked up
         // through this control's own FindControl.
         var ddlRegion = ( DropDownList ) Helper.FindControlRecursive( Page, "ddlRegion" );
         var popupNewTownsList = ( Repeater ) FindControl( "rptPopupNewTowns" );
         var popupExtender = ( ModalPopupExtender ) FindControl( "mpeNewTowns" );
         var popupTitle = ( Literal ) FindControl( "ltPopupNewTownsTitle" );
         var addTowns = ( LinkButton ) FindControl( "lnkAddSelectedTowns" );
         var townsList = ( Panel ) FindControl( "pnlNewTowns_TownsList" );
         var noTownsFound = ( Panel ) FindControl( "pnlNewTowns_NoTownsFound" );

         if ( ddlRegion != null && popupTitle != null && popupExtender != null && popupNewTownsList != null && addTowns != null && townsList != null && noTownsFound != null )
         {
            // The title joins the localized AddNewTowns label and the selected region value as
            // "label - region".
            popupTitle.Text = String.Format( "{0} - {1}", syriVoResourceManager.GetString( "Admin_EditListing", "AddNewTowns" ), ddlRegion.SelectedValue );
            List<String> newCityNames = Aux.ListEligibleCityNames( ddlRegion.SelectedValue, SiteId );
            // With no eligible names, the empty-state panel replaces the list and the add button
            // is hidden, so nothing can be submitted. The popup opens in either case.
            if ( newCityNames.Count == 0 )
            {
               noTownsFound.Visible = true;
               townsList.Visible = false;
               addTowns.Visible = false;
            }
            else
            {
               popupNewTownsList.DataSource = newCityNames;
               popupNewTownsList.DataBind();
               noTownsFound.Visible = false;
               townsList.Visible = true;
               addTowns.Visible = true;
            }
            popupExtender.Show();
         }
      }

      protected void lnkPopupNewTownsClose_Click( object sender, EventArgs e )
      {
         var popupExtender = ( ModalPopupExtender ) FindControl( "mpeNewTowns" );
         if ( popupExtender != null )
            popupExtender.Hide();
      }

      protected void lnkAddSelectedTowns_Click( object sender, EventArgs e )
      {
         var popupNewTownsList = ( Repeater ) FindControl( "rptPopupNewTowns" );
         var popupExtender = ( ModalPopupExtender ) FindControl( "mpeNewTowns" );
         var ddlRegion = ( DropDownList ) Helper.FindControlRecursive( Page, "ddlRegion" );
         var ddlTown = ( DropDownList ) Helper.FindControlRecursive( Page, "ddlTown" );
         var listZips = ( RadioButtonList ) Helper.FindControlRecursive( Page, "chkZip" );

         if ( popupNewTownsList != null && popupExtender != null && ddlRegion != null && ddlTown != null && listZips != null )
         {
            string addedTowns = String.Empty;

            // The text of each row's chkNewTown is both the name shown and the city name inserted
            // for the selected region and site.
            foreach ( RepeaterItem item in popupNewTownsList.Items )
            {
               CheckBox townCheckbox = ( CheckBox ) item.FindControl( "chkNewTown" );

               if ( townCheckbox != null && townCheckbox.Checked )
               {
                  Aux.InsertCityForSite( townCheckbox.Text, ddlRegion.SelectedValue, SiteId );
                  addedTowns += townCheckbox.Text + "; ";
               }
            }
            // Each added name is followed by "; ", so the last two characters are cut: "Ada; Bel;
            // " becomes "Ada; Bel". With no boxes checked the string stays empty.
            if ( !String.IsNullOrEmpty( addedTowns ) )
               addedTowns = addedTowns.Substring( 0, addedTowns.Length - 2 );

            CMS.Data.Entities.Site s = CMS.Data.Entities.Site.GetSiteById( SiteId );
            String fromEmail = CurrentUser.CurrentUser.Email;
            String toEmail = System.Configuration.ConfigurationManager.AppSettings["GlobalEmailBcc"];
            String subject = s.Name + " - Administration - Edit Listing: Add New Town";
            String body = EmailUtilities.EmailMainHtml( RewriterUrlUtil.GetFullBasePath(), String.Format( "Site: {0}<br />Added By: {1} {2}<br /><br />Added Town(s): {3}<br />Added for Region: {4}", s.Name, CurrentUser.CurrentUser.FirstName, CurrentUser.CurrentUser.LastName, addedTowns, ddlRegion.SelectedValue ) );
            // The notice goes to the GlobalEmailBcc setting even when no town was checked, in
            // which case the town list is empty. This call has no try block, so if it throws, the
            // rebinding and popup hiding below are skipped.
            EmailUtilities.SendEmail( fromEmail, toEmail, subject, body );

            //Rebind the Whole City Dropdown with all the cities to the full set
            County county = Aux.GetEntityByName<County>( ddlRegion.SelectedValue, SiteId );
            // The county is found by the region's selected value for this site, and the town
            // dropdown is refilled with that county's cities so the new towns appear. The zip list
            // is rebound for parent id -1.
            this.BindDropDownFromAux<City>( "YesNo", ddlTown, county.Id );
            this.BindRadioButtonListFromAux<Zip>( "YesNo", listZips, -1 );

            popupExtender.Hide();
         }
      }

      protected void lnkRequestNewTown_SendRequest_Click( object sender, EventArgs e )
      {
         var tbRequestNewTown_TownName = ( TextBox ) FindControl( "txtRequestNewTown_TownName" );
         var popupExtender = ( ModalPopupExtender ) FindControl( "mpeRequestNewTown" );
         var ddlRegion = ( DropDownList ) Helper.FindControlRecursive( Page, "ddlRegion" );
         var upPopupNewTowns = ( UpdatePanel ) FindControl( "upPopupNewTowns" );

         if ( tbRequestNewTown_TownName != null && popupExtender != null && ddlRegion != null && upPopupNewTowns != null )
         {
            CMS.Data.Entities.Site s = CMS.Data.Entities.Site.GetSiteById( SiteId );
            String fromEmail = CurrentUser.CurrentUser.Email;
            String toEmail = System.Configuration.ConfigurationManager.AppSettings["GlobalEmailBcc"];
            String subject = s.Name + " - Administration - Edit Listing: Request New Town";
            String body = EmailUtilities.EmailMainHtml( RewriterUrlUtil.GetFullBasePath(), String.Format( "Site: {0}<br />Requested By: {1} {2}<br /><br />Requested Town: {3}<br />Requested for Region: {4}", s.Name, CurrentUser.CurrentUser.FirstName, CurrentUser.CurrentUser.LastName, tbRequestNewTown_TownName.Text, ddlRegion.SelectedValue ) );
            // Send failures are caught here, unlike in lnkAddSelectedTowns_Click. On failure the
            // user gets a localized alert, and the popup stays open with the typed name kept.
            try
            {
               EmailUtilities.SendEmail( fromEmail, toEmail, subject, body );
               // Registering the script on the update panel makes the alert run after the partial
               // postback. The distinct keys keep the success and error scripts apart.
               ScriptManager.RegisterStartupScript( upPopupNewTowns, upPopupNewTowns.GetType(), "sendEmailOK", "alert('" + syriVoResourceManager.GetString( "Messages", "Sent_succesfully" ) + "');", true );
               tbRequestNewTown_TownName.Text = String.Empty;
               popupExtender.Hide();

            }
            catch ( Exception ex )
            {
               ObjectDumper.Error( ex );
               ScriptManager.RegisterStartupScript( upPopupNewTowns, upPopupNewTowns.GetType(), "sendEmailBAD", "alert('" + syriVoResourceManager.GetString( "Error", "Error_processing_request" ) + "');", true );
            }
         }
      }

      /// <summary>
      /// Geocodes the address's full text using the key, URI and output type from app settings,
      /// then writes the result to Latitude and Longitude. Any exception, including one from a
      /// missing setting, is logged with the address and swallowed, and coordinates not yet
      /// assigned keep their old values.
      /// </summary>
      private void MapCoordinate( Address address )
      {
         try
         {
            String googleMapKey = System.Configuration.ConfigurationManager.AppSettings["GoogleMapKey"].ToString();
            String googleUri = System.Configuration.ConfigurationManager.AppSettings["googleUri"].ToString();
            String outputType = System.Configuration.ConfigurationManager.AppSettings["outputType"].ToString();
            String fullAddress = String.Format( "{0}", address.GetFullAddress );
            ISpatialCoordinate coor = GoogleMapGeocode.GetCoordinates( fullAddress, googleMapKey, googleUri, outputType );
            address.Latitude = ( double? ) Convert.ToDouble( coor.Latitude );
            address.Longitude = ( double? ) Convert.ToDouble( coor.Longitude );
         }
         catch ( Exception ex )
         {
            ObjectDumper.Info( String.Format( "Error on Mapping coordinates for: {0};", address.GetFullAddress ) );
            ObjectDumper.Error( ex );
         }
      }
   }
}
