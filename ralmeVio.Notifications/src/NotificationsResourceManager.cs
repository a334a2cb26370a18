/*
 * Looks up localized strings from named global resource sets. Each public method fixes a set's
 * base name and passes the key to GetString. GetString builds a provider through the
 * eResourceManager factory and can set ResourceProvider.SiteId first. It then reads the key in the
 * calling thread's UI culture. A failed lookup returns the key itself, so a missing entry shows up
 * as its raw key rather than as an exception.
 */
using ralmeVio.eResourceManager;
using System;
using System.IO;
using System.Web;
using System.Web.Compilation;
using System.Web.UI.WebControls.WebParts;
using System.Threading;

namespace ralmeVio.Notifications
{
    public class NotificationsResourceManager
    {
        // Global Resource

        #region Category Type

        public static string GetCategoryTypeString(string resourceKey)
        {
            return GetString("CategoryType", resourceKey);
        }

        #endregion // End Category Type

        #region Admin Listing

        public static string GetAdminListingString(string resourceKey)
        {
            return GetString("AdminListing", resourceKey);
        }

        #endregion // End Admin Listing

        #region Property Type

        public static string GetPropertyTypeString(string resourceKey)
        {
            return GetString("PropertyType", resourceKey);
        }

        /// <summary>
        /// This reads the RoomType set even though it sits in the Property Type region.
        /// </summary>
        public static string GetRoomTypeString(string resourceKey)
        {
            return GetString("RoomType", resourceKey);
        }

        /// <summary>
        /// A null key yields an empty string, not the key. Any other value is turned into its
        /// ToString text, so an integer 3 looks up the key "3" in PropertyType.
        /// </summary>
        public static string GetPropertyTypeString(object resourceKey)
        {
            if (resourceKey == null)
                return "";
            return GetPropertyTypeString(resourceKey.ToString());
        }
        #endregion // End Property Type

        #region Listing

        public static string GetListingString(string resourceKey)
        {
            return GetString("Listing", resourceKey);
        }

        #endregion // End Listing

        #region Title

        public static string GetTitleString(string resourceKey)
        {
            // The set's base name is the plural Titles.
            return GetString("Titles", resourceKey);
        }

        #endregion // End Title

        #region Agent Directory

        public static string GetAgentDirectoryString(string resourceKey)
        {
            return GetString("AgentDirectory", resourceKey);
        }

        #endregion // End Agent Directory

        #region Error

        public static string GetErrorString(string resourceKey)
        {
            return GetString("Error", resourceKey);
        }

        #endregion // End Error

        #region Messages

        public static string GetMessagesString(string resourceKey)
        {
            return GetString("Messages", resourceKey);
        }

        /// <summary>
        /// Passing siteId makes GetString assign ResourceProvider.SiteId before the lookup. The
        /// one-argument overload leaves whatever site id an earlier call assigned.
        /// </summary>
        public static string GetMessagesString(string resourceKey, int siteId)
        {
            return GetString("Messages", resourceKey, siteId);
        }

        #endregion // End Messages

        #region Pager Agent Directory

        public static string GetPagerAgentDirectoryString(string resourceKey)
        {
            return GetString("PagerAgentDirectory", resourceKey);
        }

        #endregion // End Pager Agent Directory

        #region Pager Listings

        public static string GetPagerListingsString(string resourceKey)
        {
            return GetString("PagerListings", resourceKey);
        }

        #endregion // End Pager Listings

        #region Listing Measurement Unit

        public static string GetMeasurementUnitString(string resourceKey)
        {
            return GetString("MeasurementUnit", resourceKey);
        }

        #endregion // Measurement Unit

        #region Contact Activity Type

        public static string GetContactActivityString(string resourceKey)
        {
            return GetString("ContactActivityType", resourceKey);
        }

        #endregion // End Contact Activity

        #region Contact

        public static string GetContactString(string resourceKey)
        {
            return GetString("Contact", resourceKey);
        }

        #endregion // End Contact

        #region Tips Category

        public static string GetTipsCategoryString(string resourceKey)
        {
            // The base name carries an Admin_ prefix that the method name lacks.
            return GetString("Admin_TipsCategory", resourceKey);
        }

        #endregion // End Tips Category

        #region Status

        public static string GetActivityStatusString(string resourceKey)
        {
            return GetString("ActivityStatus", resourceKey);
        }

        #endregion // End Status

        #region Friendly Expression

        public static string GetFriendlyExpressionString(string resourceKey)
        {
            return GetString("FriendlyExpression", resourceKey);
        }

        #endregion // End Friendly Expression

        #region Business Type

        public static string GetBusinessTypeString(string resourceKey)
        {
            return GetString("BusinessType", resourceKey);
        }

        #endregion // End Business Type

        #region Property Style

        public static string GetPropertyStyleString(string resourceKey)
        {
            return GetString("PropertyStyle", resourceKey);
        }

        #endregion // End Property Style

        #region Phone Type

        public static string GetPhoneTypeString(string resourceKey)
        {
            return GetString("PhoneType", resourceKey);
        }

        #endregion // End Phone Type

        #region Type of Sale // Rent 

        public static string GetTypeSaleString(string resourceKey)
        {
            return GetString("TypeSale", resourceKey);
        }

        #endregion // End Type of Sale // Rent

        #region Listing Status

        public static string GetListingStatusString(string resourceKey)
        {
            return GetString("ListingStatus", resourceKey);
        }

        #endregion // End Listing Status

        #region Appointment view

        public static string GetAppointmentsViewString(string resourceKey)
        {
            return GetString("AppointmentsView", resourceKey);
        }

        #endregion //  End Appointment View

        // =======================================

        #region GetString
        /// <param name="siteId">SiteId: Make sure Cache work properly, pass 0 if you are sure the string work on GlobalSite</param>
        public static string GetString(string baseType, string resourceKey, int? siteId = null)
        {
            // A new factory and provider are created on every call, so nothing here is reused
            // between lookups.
            ResourceProviderFactory factory = new eResourceManager.syriVoResourceProviderFactory();
            IResourceProvider provider = factory.CreateGlobalResourceProvider(baseType);
            // SiteId is assigned through the type name, so the value persists after this call. A
            // later call with a null siteId still uses the last site id set, which makes the order
            // of calls matter.
            if (siteId != null)
                ResourceProvider.SiteId = siteId.Value;

            try
            {
                // The result depends on the calling thread's CurrentUICulture. A null object
                // passes the cast and is returned as null rather than falling back to the key. A
                // non-string object fails the cast and lands in the catch below.
                string value = (string)provider.GetObject(resourceKey, Thread.CurrentThread.CurrentUICulture);
                return value;
            }
            catch (Exception)
            {
                // Any failure returns the requested key unchanged, for example a missing set or a
                // bad cast. A lookup of "Welcome" that throws therefore yields "Welcome".
                return resourceKey;
            }
        }

        public static string GetString<T>(string resourceKey)
        {
            // The base name is the type's full name. With T as NotificationSummary it is
            // "ralmeVio.Notifications.NotificationSummary". No siteId is passed, so the last
            // assigned SiteId applies.
            return GetString(typeof(T).FullName, resourceKey);
        }
        #endregion
    }
}
