using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;

namespace ralmeVio.Data
{
    /// <summary>
    /// Helpers the templates and lists use to read values of bound rows by property path and to format prices
    /// and picture addresses.
    /// </summary>
    public static class Utils
    {
        static readonly CultureInfo PriceCulture = CultureInfo.GetCultureInfo("en-US");

        /// <summary>
        /// The culture prices are written in: on the site's pages the one PageBase set for the page (with the site's
        /// CurrencySymbol), elsewhere (feeds, mails of the notification sender, the administration) en-US.
        /// </summary>
        static CultureInfo PriceFormat
        {
            get
            {
                var context = HttpContext.Current;
                return context != null && context.Handler is ralmeVio.Web.PageBase ? CultureInfo.CurrentCulture : PriceCulture;
            }
        }

        /// <summary>
        /// The value at a property path of a row ("Listing.Property.TotalBeds"); empty text when a step is
        /// missing or null, so callers can always call ToString on it.
        /// </summary>
        public static object GetValue(this object item, string path)
        {
            return ralmeVio.DataCore.QueryExtensions.Value(item, path) ?? string.Empty;
        }

        /// <summary>
        /// The value formatted ("{0:d}"), or empty text when there is none.
        /// </summary>
        public static object GetValue(object item, string path, string format)
        {
            object value = ralmeVio.DataCore.QueryExtensions.Value(item, path);
            return value == null ? string.Empty : string.Format(format, value);
        }

        /// <summary>
        /// The value formatted; when hideEmpty is set, empty text instead for a missing value or one of the
        /// emptyValues (e.g. 0 beds gives no "0 Beds").
        /// </summary>
        public static object GetValue(object item, string path, string format, bool hideEmpty, params object[] emptyValues)
        {
            object value = ralmeVio.DataCore.QueryExtensions.Value(item, path);
            if (hideEmpty && IsEmpty(value, emptyValues))
                return string.Empty;
            return string.Format(format, value ?? string.Empty);
        }

        /// <summary>
        /// The value's text passed through translate (e.g. a resource lookup) and formatted; defaultValue when
        /// the value is missing or one of the emptyValues and hideEmpty is set.
        /// </summary>
        public static object GetValue(object item, string path, string format, string defaultValue, bool hideEmpty, Func<string, string> translate, params object[] emptyValues)
        {
            object value = ralmeVio.DataCore.QueryExtensions.Value(item, path);
            if (hideEmpty && IsEmpty(value, emptyValues))
                return defaultValue;
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            return string.Format(format, translate == null ? text : translate(text));
        }

        static bool IsEmpty(object value, object[] emptyValues)
        {
            if (value == null || (value is string && ((string)value).Length == 0))
                return true;
            foreach (var empty in emptyValues ?? new object[0])
            {
                if (empty == null)
                    continue;
                if (value.Equals(empty))
                    return true;
                if (IsNumber(value) && IsNumber(empty) && Convert.ToDecimal(value) == Convert.ToDecimal(empty))
                    return true;
            }
            return false;
        }

        static bool IsNumber(object value)
        {
            return value is int || value is long || value is short || value is decimal || value is double || value is float || value is byte;
        }

        /// <summary>
        /// The value at the path as a flag; false when missing or not a flag.
        /// </summary>
        public static bool GetBoolValue(object item, string path)
        {
            object value = ralmeVio.DataCore.QueryExtensions.Value(item, path);
            if (value is bool)
                return (bool)value;
            bool result;
            return value != null && bool.TryParse(value.ToString(), out result) && result;
        }

        /// <summary>
        /// A price as whole units of the currency ("$1,250,000"); empty text for no price.
        /// </summary>
        public static string FormatListingPrice(object price)
        {
            if (price == null || (price is string && string.IsNullOrEmpty((string)price)))
                return string.Empty;
            decimal amount;
            if (!decimal.TryParse(Convert.ToString(price, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out amount))
                return price.ToString();
            return amount.ToString("C0", PriceFormat);
        }

        /// <summary>
        /// The price at the path of a row, in the given format ("{0:c0}").
        /// </summary>
        public static string FormatListingPrice(object item, string path, string format)
        {
            object value = ralmeVio.DataCore.QueryExtensions.Value(item, path);
            return value == null ? string.Empty : string.Format(PriceFormat, format, value);
        }

        /// <summary>
        /// The address GetMedia.ashx serves a picture at ("/Media/Image/12"), absolute within a web request.
        /// </summary>
        public static string MediaImageUrl(int mediaId)
        {
            string root = (HttpRuntime.AppDomainAppVirtualPath ?? "/").TrimEnd('/');
            var context = HttpContext.Current;
            if (context != null)
            {
                try { root = context.Request.Url.GetLeftPart(UriPartial.Authority) + root; }
                catch (HttpException) { }
            }
            return string.Format("{0}/Media/Image/{1}", root, mediaId);
        }

        /// <summary>
        /// The picture address for the value at the path: a media id becomes its GetMedia.ashx address, an
        /// address stays; when there is none, the site's no-photo picture (DefaultImageUrl, as GetMedia.ashx shows).
        /// </summary>
        public static string GetMediaImage(object item, string path)
        {
            string value = Convert.ToString(ralmeVio.DataCore.QueryExtensions.Value(item, path), CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(value))
                return System.Configuration.ConfigurationManager.AppSettings["DefaultImageUrl"];
            int mediaId;
            return int.TryParse(value, out mediaId) ? MediaImageUrl(mediaId) : value;
        }

        /// <summary>
        /// The e-mail type a list control's value (its name) stands for; UnKnown for any other text.
        /// </summary>
        public static EmailType GetEmailTypeForValue(string value)
        {
            EmailType emailType;
            return Enum.TryParse(value, out emailType) ? emailType : EmailType.UnKnown;
        }

        /// <summary>
        /// The phone type a list control's value (its name) stands for; Other for any other text.
        /// </summary>
        public static PhoneType GetPhoneTypeForValue(string value)
        {
            PhoneType phoneType;
            return Enum.TryParse(value, out phoneType) ? phoneType : PhoneType.Other;
        }

        /// <summary>
        /// The members of an enum as name pairs (Key, Value) for binding a list control.
        /// </summary>
        public static List<KeyValuePair<string, string>> EnumToList(this Type enumType)
        {
            return Enum.GetNames(enumType).Select(n => new KeyValuePair<string, string>(n, n)).ToList();
        }
    }
}
