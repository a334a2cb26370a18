/*
 * Looks up localized display strings by resource category. Each wrapper passes a fixed category
 * name and a key to GetString, which asks a provider from syriVoResourceProviderFactory for the
 * key in the current thread's UI culture. Several wrappers are extension methods on string, so a
 * key can be resolved as key.GetContactTypeString(). The Multiple variants resolve a
 * comma-separated list of keys and join the results, and GetString<T> uses a type's full name as
 * the category. Lookup errors are logged and the key itself is returned.
 */
using System;
using System.Globalization;
using System.Threading;

using ralmeVio.eResourceManager;
namespace ralmeVio.Web
{
    public static class syriVoResourceManager
    {
        public static string GetCategoryTypeString(string resourceKey)
        {
            return GetString("CategoryType", resourceKey);
        }

        public static string GetAdminListingString(string resourceKey)
        {
            return GetString("AdminListing", resourceKey);
        }
        public static string GetPropertyTypeString(string resourceKey)
        {
            return GetString("PropertyType", resourceKey);
        }

        public static string GetElectricTypeString(string resourceKey)
        {
            return GetString("ElectricType", resourceKey);
        }

        public static string GetHeatingTypeString(string resourceKey)
        {
            return GetString("HeatingType", resourceKey);
        }

        public static string GetRoomTypeString(string resourceKey)
        {
            return GetString("RoomType", resourceKey);
        }

        /// <summary>
        /// A null key yields an empty string; any other object is resolved by its ToString text,
        /// such as an enum name or a number.
        /// </summary>
        public static string GetPropertyTypeString(object resourceKey)
        {
            if (resourceKey == null)
                return "";
            else
                return GetPropertyTypeString(resourceKey.ToString());
        }

        public static string GetListingString(string resourceKey)
        {
            return GetString("Listing", resourceKey);
        }

        public static string GetTitleString(string resourceKey)
        {
            return GetString("Titles", resourceKey);
        }

        public static string GetAgentDirectoryString(string resourceKey)
        {
            return GetString("AgentDirectory", resourceKey);
        }

        public static string GetErrorString(string resourceKey)
        {
            return GetString("Error", resourceKey);
        }

        public static string GetMessagesString(string resourceKey)
        {
            return GetString("Messages", resourceKey);
        }

        public static string GetPagerAgentDirectoryString(string resourceKey)
        {
            return GetString("PagerAgentDirectory", resourceKey);
        }

        public static string GetPagerListingsString(string resourceKey)
        {
            return GetString("PagerListings", resourceKey);
        }

        public static string GetMeasurementUnitString(string resourceKey)
        {
            return GetString("MeasurementUnit", resourceKey);
        }

        /// <summary>
        /// Declared with this, so it can also be called as an extension on a string key; the same
        /// holds for the other wrappers taking this string.
        /// </summary>
        public static string GetContactActivityString(this string resourceKey)
        {
            return GetString("ContactActivityType", resourceKey);
        }

        public static string GetContactTypeString(this string resourceKey)
        {
            return GetString("ContactType", resourceKey);
        }

        public static string GetContactString(string resourceKey)
        {
            return GetString("Contact", resourceKey);
        }

        public static string GetTipsCategoryString(this string resourceKey)
        {
            return GetString("Admin_TipsCategory", resourceKey);
        }

        public static string GetActivityStatusString(this string resourceKey)
        {
            return GetString("ActivityStatus", resourceKey);
        }

        public static string GetFriendlyExpressionString(string resourceKey)
        {
            return GetString("FriendlyExpression", resourceKey);
        }

        public static string GetBusinessTypeString(string resourceKey)
        {
            return GetString("BusinessType", resourceKey);

        }
        /// <summary>
        /// Keys are not trimmed, so "1, 2" looks up "1" and " 2". A null or empty result before the
        /// first text adds nothing, but one after it still adds ", ". So keys resolving to nothing,
        /// X, Z give "X, Z", while X, nothing, Z give "X, , Z". If no key resolves to text, the
        /// original list is returned.
        /// </summary>
        public static string GetBusinessTypeStringMultiple(string resourceKey)
        {
            string retValue = "";

            foreach (string typeValue in resourceKey.Split(','))
            {
                string typeResourceKey = GetString("BusinessType", typeValue);
                retValue += (string.IsNullOrEmpty(retValue) ? "" : ", ") + (typeResourceKey ?? "");
            }

            if (string.IsNullOrEmpty(retValue)) 
                retValue = resourceKey;
            return retValue;
        }

        public static string GetPropertyStyleString(string resourceKey)
        {
            return GetString("PropertyStyle", resourceKey);
        }

        public static string GetPhoneTypeString(string resourceKey)
        {
            return GetString("PhoneType", resourceKey);
        }

        public static string GetEmailTypeString(string resourceKey)
        {
            return GetString("EmailType", resourceKey);
        }

        public static string GetTypeSaleString(string resourceKey)
        {
            return GetString("TypeSale", resourceKey);
        }
        /// <summary>
        /// Uses the same joining rules as GetBusinessTypeStringMultiple, applied to the TypeSale
        /// category.
        /// </summary>
        public static string GetTypeSaleStringMultiple(string resourceKey)
        {
            string retValue = "";

            foreach (string typeValue in resourceKey.Split(','))
            {
                string typeResourceKey = GetString("TypeSale", typeValue);
                retValue += (string.IsNullOrEmpty(retValue) ? "" : ", ") + (typeResourceKey ?? "");
            }

            if (string.IsNullOrEmpty(retValue))
                retValue = resourceKey;
            return retValue;
        }

        public static string GetListingStatusString(string resourceKey)
        {
            return GetString("ListingStatus", resourceKey);
        }

        public static string GetAppointmentsViewString(this string resourceKey)
        {
            return GetString("AppointmentsView", resourceKey);
        }
        public static string GetDefaultHTMLCategory(string resourceKey)
        {
            return GetString("DefaultHTMLCategory", resourceKey);
        }

        public static string GetString(string baseType, string resourceKey)
        {
            // A new factory and provider are created on every call; baseType selects which
            // resource set the provider serves.
            syriVoResourceProviderFactory factory = new syriVoResourceProviderFactory();

            System.Web.Compilation.IResourceProvider provider = factory.CreateGlobalResourceProvider(baseType);

            // The current thread's UI culture picks the language, so the result follows whatever
            // culture was set for the running request.
            CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;

            try
            {
                // The provider's result is cast to string; whatever it returns for an unknown key
                // is passed through as is.
                return (string)provider.GetObject(resourceKey, cultureInfo);
            }
            catch (Exception ex)
            {
                // Any failure is logged and the key is returned, so the caller still gets text to
                // display. This includes a provider error or a non-string value failing the cast.
                ralmeVio.DataCore.ObjectDumper.Error(ex);
                return resourceKey;
            }
        }

        public static string GetString<T>(string resourceKey)
        {
            // For example, GetString<Foo> with Foo in namespace N queries category "N.Foo".
            return GetString(typeof(T).FullName, resourceKey);
        }

    }
}
