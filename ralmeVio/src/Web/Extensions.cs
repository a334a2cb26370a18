using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using ralmeVio.Components;

using FredCK.FCKeditorV2;
using ralmeVio.Data;
using ralmeVio.DataCore;

namespace ralmeVio.Web
{
    /// <summary>
    /// Extensions that should be on Microsoft's object structure.
    /// </summary>
	public static class Extensions
	{
        /// <summary>
        /// Checkbox list values are stored as the selected item texts joined by this separator.
        /// SetValue splits on it, so both sides must use the same string.
        /// </summary>
        private const string CHECK_BOX_ITEMS_SEPARATOR = "|";  
	    #region Get Values
        /// <summary>
        /// Gets the value of the control. If possible the Value is Converted to T.
        /// </summary>
        /// <typeparam name="T">Type to convert the data to.</typeparam>
        /// <param name="ctrl"></param>
        /// <returns></returns>
	    public static T GetValue<T>(this Control ctrl)
        {
            // A missing control gives default(T), e.g. null or 0, and does not throw.
            if (ctrl == null)
                return default(T);

            // Order matters: each control takes the first branch its type matches. CheckBoxList,
            // ListBox and DropDownList all derive from ListControl, so they must come before the
            // ListControl branch.
            if (ctrl is DateBox)
                return ((DateBox)ctrl).Text.Convert<T>();

            else if (ctrl is HtmlInputHidden)
                return ((HtmlInputHidden)ctrl).Value.Convert<T>();

            else if (ctrl is PriceBox)
                return ((PriceBox)ctrl).Text.Replace(NumberFormatInfo.CurrentInfo.CurrencyGroupSeparator, "").Convert<T>();

            else if (ctrl is DropDownList)
                return ((DropDownList)ctrl).SelectedValue.Convert<T>();

            else if (ctrl is CheckBox)
                return ((CheckBox)ctrl).Checked.ToString().Convert<T>();

            else if (ctrl is CheckBoxList)
            {
                // Builds a string from the texts of the checked items, not their values, for
                // example "Pool|Garage".
                List<string> items = new List<string>();
                CheckBoxList chk = ctrl as CheckBoxList;
                
                foreach (ListItem item in chk.Items)
                {
                    if (item.Selected)
                    {
                        items.Add(item.Text);
                    }
                }

                // With no items checked, this is an empty string before conversion.
                return string.Join(CHECK_BOX_ITEMS_SEPARATOR, items.ToArray()).Convert<T>();
            }

            else if (ctrl is ListBox)
            {
                string value = null;
                // Only a string target gets the joined values, for example "1,4". Any other T
                // converts null.
                if (typeof(T) == typeof(string) && (value == null || value.ToString() == ""))
                    value = string.Join(",", ((ListBox)ctrl).Items.Cast<ListItem>().Where(item => item.Selected).Select(item => item.Value).ToArray()).Substring(0);

                return (value).Convert<T>();
            }

            else if (ctrl is ListControl)
                return ((ListControl)ctrl).SelectedValue.Convert<T>();

            else if (ctrl is Image)
                return ((Image)ctrl).ImageUrl.Convert<T>();

            else if (ctrl is LinkButton)
                return ((LinkButton)ctrl).Text.Convert<T>();

            else if (ctrl is ITextControl)
                return ((ITextControl)ctrl).Text.Convert<T>();

            else if (ctrl is FCKeditor)
                return ((FCKeditor)ctrl).Value.Convert<T>();

            else if (ctrl is CKEditorControl)
                return ((CKEditorControl)ctrl).Text.Convert<T>();

            else
                return default(T);
	    }

        /// <summary>
        /// Gets the value of the control from the given root. If possible the Value is Converted to T.
        /// </summary>
        /// <typeparam name="T">Type to convert the data to.</typeparam>
        /// <param name="controlId"></param>
        /// <param name="root"></param>
        /// <returns></returns>
        public static T GetValue<T>(this string controlId, Control root)
        {
            // FindControl searches only the naming container of root, not every child control.
            Control ctrl = root.FindControl(controlId);
            return GetValue<T>(ctrl);
        }

        public static T Convert<T>(this string value)
        {
            return Converter.ConvertData<T>(value);
        }
	    #endregion

        #region SetValue
        /// <summary>
        /// Sets the value of the control from the given root.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="controlId"></param>
        /// <param name="root"></param>
        /// <param name="value">The value.</param>
        public static void SetValue<T>(this string controlId, Control root, T value)
        {
            // Setting a value also enables the control and its required-field validators.
            SetValue(controlId, root, value, true);
        }

        /// <summary>
        /// Sets the value of the control from the given root.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="controlId"></param>
        /// <param name="root"></param>
        /// <param name="value">Data to bind.</param>
        /// <param name="enabled">Setting to Enable the control.</param>
        public static void SetValue<T>(this string controlId, Control root, T value, bool enabled)
        {
            var ctrl = root.FindControl(controlId);
            // Enabling runs even when the value is skipped below.
            Enable(ctrl, root, enabled);

            // An int of 0 counts as no value, so the control keeps its current content.
            if (value is int)
                if (int.Parse(value.ToString()) == 0)
                    return;

            SetValue(ctrl, value);
        }

        #endregion

        #region Enable
        /// <summary>
        /// Enables the specified control in the root.
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="root"></param>
        public static void Enable(this string controlId, Control root)
        {
            Enable(controlId, root, true);
        }

        /// <summary>
        /// Disables the specified control in the root.
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="root"></param>
        public static void Disable(this string controlId, Control root)
        {
            Enable(controlId, root, false);
        }

        /// <summary>
        /// Enables or Disables the specified control in the root.
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="root"></param>
        /// <param name="enabled"></param>
        public static void Enable(this string controlId, Control root, bool enabled)
        {
            Control ctrl = root.FindControl(controlId);
            Enable(ctrl, root, enabled);
        }
        

        /// <summary>
        /// Enables or Disables the specified control.
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="enabled"></param>
        /// <param name="root"></param>
        public static void Enable(this Control ctrl, Control root, bool enabled)
        {
            // WebControls use Enabled. HtmlControls have no such property, so the disabled
            // attribute is added or removed instead.
            if (ctrl is WebControl)
            {
                ((WebControl)ctrl).Enabled = enabled;                
            }
            else if (ctrl is HtmlControl)
            {                
                if(!enabled)
                    ((HtmlControl)ctrl).Attributes.Add("disabled", "disabled");
                else
                    ((HtmlControl)ctrl).Attributes.Remove("disabled");
            }

            // The validators are switched with the control, so a disabled field does not block the
            // page with a required-field error.
            if (ctrl != null)
                EnableDisableValidators(ctrl.ID, root, enabled);
        }

        /// <summary>
        /// Enables or Disables the required field validators of the control.
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="root"></param>
        /// <param name="enable"></param>
        private static void EnableDisableValidators(this string controlId, Control root, bool enable)
        {
            // Only direct children of root are checked, plus the first child of each UpdatePanel.
            // Validators nested deeper are not reached.
            foreach (var c in root.Controls)
            {

                if (c is UpdatePanel)
                {
                    EnableDisableValidators(controlId, ((UpdatePanel)c).Controls[0], enable);
                }
                else if (c is RequiredFieldValidator)
                {
                    var validator = c as RequiredFieldValidator;
                    // The match on ControlToValidate is an exact, case-sensitive match on the
                    // control ID.
                    if (validator.ControlToValidate.Equals(controlId))
                    {
                        validator.Enabled = enable;
                    }
                }
            }
        }

        #endregion

        #region SetValue

        /// <summary>
        /// Sets the value of the control.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ctrl"></param>
        /// <param name="value">The value.</param>
        public static void SetValue<T>(this Control ctrl, T value)
        {
            // A missing control is ignored, so a page without the field does not fail.
            if (ctrl == null) return;
            

            // {0:d} is the short date pattern of the current culture.
            if (ctrl is DateBox)
                ((DateBox)ctrl).Text =string.Format("{0:d}", value);

            else if (ctrl is HtmlInputHidden)
                ((HtmlInputHidden)ctrl).Value = string.Format("{0}", value);

            else if (ctrl is PriceBox)
                ((PriceBox)ctrl).Text = string.Format("{0:n}", value);

            else if (ctrl is CheckBox)
            {
                // Only bool values change the box. Any other type leaves the checked state as it
                // is.
                if ((value as bool?).HasValue)
                    ((CheckBox)ctrl).Checked = (bool)(value as bool?);
            }

            else if (ctrl is DropDownList)
                ((DropDownList)ctrl).Select(value);

            else if (ctrl is Image)
                ((Image)ctrl).ImageUrl = string.Format("{0}", value);

            else if (ctrl is LinkButton)
                ((LinkButton)ctrl).Text = string.Format("{0}", value);

            else if (ctrl is CheckBoxList)
            {
                CheckBoxList chk = ctrl as CheckBoxList;
                if (value != null)
                {
                    // Items are matched by text and only ever selected. Items that were selected
                    // before stay selected.
                    string[] values = value.ToString().Split(new string[] { CHECK_BOX_ITEMS_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string s in values)
                    {
                        ListItem item = chk.Items.FindByText(s);
                        if (item != null)
                            item.Selected = true;
                    }              
                }
                
            }

            else if (ctrl is ListBox)
            {
                // Only these two list box IDs get a selection. Other list boxes are left
                // unchanged.
                switch (ctrl.ID)
                {
                    case "ddlBusinessType":
                    case "ddlTypeSale":
                        // Values are comma-separated and matched by item value, which is the
                        // format GetValue produces for a string.
                        if (value == null)
                            break;
                        string[] values = value.ToString().Split(',');

                        foreach (string val in values)
                        {
                            ListItem item = (ctrl as ListBox).Items.FindByValue(val);
                            if (item != null)
                                item.Selected = true;
                        }
                        break;
                }
            }

            else if (ctrl is ListControl)
                ((ListControl)ctrl).Select(value);

            else if (ctrl is ITextControl)
                ((ITextControl)ctrl).Text = string.Format("{0}", value);

            else if (ctrl is FCKeditor)
                ((FCKeditor)ctrl).Value = string.Format("{0}", value);

            else if (ctrl is CKEditorControl)
                ((CKEditorControl)ctrl).Text = string.Format("{0}", value);
        }

        #endregion

        #region Show/Hide

        /// <summary>
        /// Shows the specifed control from the given root.
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="root"></param>
        public static void Show(this string controlId, Control root)
        {
            ShowHide(controlId, root, true);
        }

        /// <summary>
        /// Shows the specifed control.
        /// </summary>
        /// <param name="ctrl"></param>
        public static void Show(this Control ctrl)
        {
            ShowHide(ctrl, true);
        }

        /// <summary>
        /// Hides the specifed control from the given root.
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="root"></param>
        public static void Hide(this string controlId, Control root)
        {
            ShowHide(controlId, root, false);
        }

        /// <summary>
        /// Hides the specifed control.
        /// </summary>
        /// <param name="ctrl"></param>
        public static void Hide(this Control ctrl)
        {
            ShowHide(ctrl, false);
        }

        /// <summary>
        /// Shows / Hides the specifed control.
        /// </summary>
        /// <param name="ctrl"></param>
        public static void ShowHide(this Control ctrl, bool showMe)
        {
            ctrl.Visible = showMe;
        }

        public static void ShowHide(this string controlId, Control root, bool showMe)
        {
            var ctrl = root.FindControl(controlId);
            if (ctrl != null) ShowHide(ctrl, showMe);
        }
        #endregion

        /// <summary>
        /// Selects the matching ListItem.
        /// </summary>
        /// <param name="ddl"></param>
        /// <param name="selectedValue"></param>
        public static void Select(this DropDownList ddl, object selectedValue)
        {
            // Identifier entities are checked first, so their Id is selected rather than their
            // ToString text.
            if (selectedValue is IIdentifier<int>)
            {
                ddl.Select(selectedValue as IIdentifier<int>);
            }
            else if (selectedValue is IIdentifier<Guid>)
            {
                ddl.Select(selectedValue as IIdentifier<Guid>);
            }
            else if (selectedValue != null)
                ddl.Select(selectedValue.ToString());
        }

        /// <summary>
        /// Selects the matching ListItem based on the value of the selectedValue parameter.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ddl"></param>
        /// <param name="selectedValue">The selected value.</param>
        public static void Select<T>(this DropDownList ddl, IIdentifier<T> selectedValue)
        {
            if (selectedValue != null)
                ddl.Select(string.Format("{0}", selectedValue.Id));
        }

        /// <summary>
        /// Selects the matching ListItem based on the value of the selectedValue parameter.
        /// </summary>
        /// <param name="ddl"></param>
        /// <param name="selectedValue">The selected value.</param>
        private static void Select(this DropDownList ddl, string selectedValue)
        {
            // Setting a value that is not in the list throws. It is ignored, so the current
            // selection stays.
            try { ddl.SelectedValue = selectedValue; }
            catch (Exception) { /* Value does not exist in the list */ }
        }



        /// <summary>
        /// Selects the matching ListItem.
        /// </summary>
        /// <param name="ddl"></param>
        /// <param name="selectedValue"></param>
        public static void Select(this ListControl ddl, object selectedValue)
        {
            if (selectedValue is IIdentifier<int>)
            {
                ddl.Select(selectedValue as IIdentifier<int>);
            }
            else if (selectedValue is IIdentifier<Guid>)
            {
                ddl.Select(selectedValue as IIdentifier<Guid>);
            }
            else if (selectedValue != null)
                ddl.Select(selectedValue.ToString());
        }

        /// <summary>
        /// Selects the matching ListItem based on the value of the selectedValue parameter.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ddl"></param>
        /// <param name="selectedValue">The selected value.</param>
        public static void Select<T>(this ListControl ddl, IIdentifier<T> selectedValue)
        {
            if (selectedValue != null)
                ddl.Select(string.Format("{0}", selectedValue.Id));
        }

        /// <summary>
        /// Selects the matching ListItem based on the value of the selectedValue parameter.
        /// </summary>
        /// <param name="ddl"></param>
        /// <param name="selectedValue">The selected value.</param>
        private static void Select(this ListControl ddl, string selectedValue)
        {
            try { ddl.SelectedValue = selectedValue; }
            catch (Exception) { /* Value does not exist in the list */ }
        }

        /// <summary>
        /// Returns false when the Guid constructor throws, for null or for any text it cannot
        /// parse.
        /// </summary>
        public static bool IsGuid(this string possibleGuid)
        {
            try
            {
                Guid tryGuid = new Guid(possibleGuid);
                return true;
            }
            catch { return false;}
       
        }

        /// <summary>
        /// Gets the value of the Key index.
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionary">The dictionary.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public static TValue Get<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            // A missing key gives default(TValue), so it cannot be told apart from a stored null
            // or 0.
            TValue value;
            dictionary.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Determines whether the specified key has key.
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionary">The dictionary.</param>
        /// <param name="key">The key.</param>
        /// <returns>
        ///    <c>true</c> if the specified key has key; otherwise, <c>false</c>.
        /// </returns>
        public static bool HasKey<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            var hasKey = false;
            hasKey = dictionary.ContainsKey(key);
            return hasKey;
        }

        public static ContactType ToContactType(this object contactTypeString)
        {
            // A string matches only an exact, case-sensitive member name. Anything else gives
            // UnKnown.
            if (contactTypeString is string && Enum.IsDefined(typeof(ContactType), contactTypeString))
                return (ContactType)Enum.Parse(typeof(ContactType), (string)contactTypeString);
            else
                return ContactType.UnKnown;
        }

        public static EmailType ToEmailType(this object emailTypeString)
        {
            if (emailTypeString is string && Enum.IsDefined(typeof(EmailType), emailTypeString))
                return (EmailType)Enum.Parse(typeof(EmailType), (string)emailTypeString);
            else
                return EmailType.UnKnown;
        }

        /// <summary>
        /// Unmatched names map to NoResult, because this enum is handled that way instead of with
        /// UnKnown.
        /// </summary>
        public static ContactActivityType ToContactActivityType(this object contactActivityTypeString)
        {
            if (contactActivityTypeString is string && Enum.IsDefined(typeof(ContactActivityType), contactActivityTypeString))
                return (ContactActivityType)Enum.Parse(typeof(ContactActivityType), (string)contactActivityTypeString);
            else
                return ContactActivityType.NoResult;
        }

        public static string ToFormattedPhoneNumber(this string phoneNumber)
        {
            // Works only on exactly ten digits, with any non-digits around them. "555.123.4567"
            // becomes "(555) 123-4567"; any other input is returned unchanged.
            return System.Text.RegularExpressions.Regex.Replace(phoneNumber,
                @"^\D*(\d)\D*(\d)\D*(\d)\D*(\d)\D*(\d)\D*(\d)\D*(\d)\D*(\d)\D*(\d)\D*(\d)\D*$", "($1$2$3) $4$5$6-$7$8$9$10");
        }
	}
}
