/*
 * Administrator-only module that exposes the site's default office and MLS ids, reading them from
 * the site settings on each access.
 */
using System;
using System.Web;
using System.Web.UI;

using ralmeVio.Administration;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Web;

namespace ralmeVio.Administration.Advertising
{
   public class AdministrationDuplicateListings : AdministrationModule
   {
      #region Properties
      public override PermissionLevel Role
      {
         get
         {
            return PermissionLevel.Administrator;
         }
      }

      protected int OfficeId
      {
         get
         {
            int profileOfficeId = 0;
            // The DefaultOffices condition is reduced to its number: "(Id@In@12)" gives 12, while
            // a list such as "(Id@In@12,13)" fails to parse and gives 0.
            string defaultOffices = SiteExtensions.Key( Setting.SiteSettings( RewriteUrlHelper.SiteID ), "DefaultOffices" ).Replace( "(Id@In@", "" ).Replace( ")", "" );
            Int32.TryParse( defaultOffices, out profileOfficeId );
            return profileOfficeId;
         }
      }

      protected int MlsId
      {
         get
         {
            int mlsId = 0;
            string defaultOffices = SiteExtensions.Key( Setting.SiteSettings( RewriteUrlHelper.SiteID ), "DefaultMLSId" );
            // A missing or non-numeric DefaultMLSId yields 0.
            Int32.TryParse( defaultOffices, out mlsId );
            return mlsId;
         }
      }

      #endregion
   }
}
