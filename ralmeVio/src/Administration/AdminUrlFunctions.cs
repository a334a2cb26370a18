/*
 * Saves the state of ASP.NET Web Forms search controls into a query string and puts that state
 * back from one. CreateQueryString walks a control tree depth-first and gathers the non-empty
 * values of recognised control types into a thread-static list, keyed through CriteriaDictionary,
 * then serialises that list. FillControls walks a tree the other way: for each registered control
 * it takes a value from the request query string, or else from parsed default values, and writes
 * it into the control. After a control is filled, ExpandContainer climbs to the nearest
 * UpdatePanel and opens every CollapsiblePanelExtender beneath it. FillControls reads
 * HttpContext.Current, so it needs a live request.
 */
using ralmeVio.Components;
using ralmeVio.DataCore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ralmeVio.Administration
{
    /// <summary>
    /// Holds no state of its own except the per-thread criteria list used while a query string is
    /// being built.
    /// </summary>
    public static class AdminUrlFunctions
    {
        #region QueryString

        /// <summary>
        /// Each thread has its own list, and it stays null on a thread until CreateQueryString
        /// assigns it, so the private AddCriteria overloads only work inside that call.
        /// </summary>
        [ThreadStatic]
        private static List<Criteria> criteriaList;

        public static string CreateQueryString(ControlCollection container)
        {
            // The list is replaced before every walk; pooled threads reuse the field, and without
            // this reset values from an earlier request would leak into this one.
            criteriaList = new List<Criteria>();
            GetQueryString(container);
            return ToQueryString();
        }

        private static void GetQueryString(ControlCollection container)
        {
            foreach (Control c in container)
            {
                // Matches the exact runtime type name, not the type hierarchy, so a subclass with
                // a different name falls to the default case. A control that matches a case is
                // never searched for children.
                switch (c.GetType().Name)
                {
                    case "DropDownList":
                        AddCriteria(c.ID, ((DropDownList) c).SelectedValue);
                        break;
                    case "ListBox":
                        // Every item in the list is saved, not just the selected ones.
                        AddCriteria(c.ID, ((ListBox) c).Items, CriteriaDictionary.InSeparator);
                        break;
                    case "TextBox":
                        AddCriteria(c.ID, ((TextBox) c).Text);
                        break;
                    case "HiddenField":
                        AddCriteria(c.ID, ((HiddenField) c).Value);
                        break;
                    case "CheckBox":
                        // An unchecked box adds nothing, so "True" is the only value a CheckBox
                        // ever contributes.
                        if(((CheckBox)c).Checked) AddCriteria(c.ID, ((CheckBox) c).Checked.ToString());
                        break;
                    case "CheckBoxList":
                        List<string> items = new List<string>();
                        foreach (ListItem i in ((CheckBoxList) c).Items)
                            if(i.Selected) items.Add(i.Value);

                        // Selected values are joined with commas, for example A and C selected out
                        // of A, B, C gives "A,C"; FillControls splits on the same comma.
                        if (items.Count > 0) AddCriteria(c.ID, string.Join(",",items.ToArray()));
                        break;
                    case "RepeaterSelectedItem":
                        AddCriteria(c.ID, ((RepeaterSelectedItem) c).SelectedValue.ToString());
                        break;
                    case "RadioButtonList":
                        AddCriteria(c.ID, ((RadioButtonList) c).SelectedValue);
                        break;
                    case "DualDates":
                        // Dual controls turn themselves into a single string through GetValue and
                        // read it back through LoadValues in FillControls.
                        AddCriteria(c.ID, ((IDualControls) c).GetValue());
                        break;
                    case "DualDropDown":
                        AddCriteria(c.ID, ((IDualControls) c).GetValue());
                        break;
                    case "DualPrice":
                        AddCriteria(c.ID, ((IDualControls)c).GetValue());
                        break;
                    case "SearchControl":
                        AddCriteria(c.ID, ((IDualControls)c).GetValue());
                        break;
                    default:
                        // Unrecognised controls such as panels are treated as containers, and the
                        // walk descends into them.
                        GetQueryString(c.Controls);
                        break;
                }
            }
        }

        /// <summary>
        /// Joins the values of all items, putting the separator only between items: the IndexOf
        /// test skips it after the last one, so x, y, z become x, sep, y, sep, z.
        /// </summary>
        private static void AddCriteria(string aspObject, ListItemCollection list, string separator)
        {
            var value = String.Empty;
            foreach (ListItem item in list)
                value += item.Value + (list.IndexOf(item) < list.Count - 1 ? separator : "");

            AddCriteria(aspObject, value);
        }

        private static void AddCriteria(string aspObject, string value)
        {
            // Null or empty values are dropped, so blank fields never reach the query string.
            if (!String.IsNullOrEmpty(value))
            {
                CriteriaStruct obj = CriteriaDictionary.GetCriteriaStruct(aspObject);
                // Controls whose ID has no entry in CriteriaDictionary with an AspControl are
                // silently ignored.
                if (obj.AspControl != null && obj.AspControl != String.Empty)
                {
                    Criteria c = new Criteria();
                    c.Value = value;
                    c.ObjectKey = obj;

                    criteriaList.Add(c);
                }
            }
        }

        private static string ToQueryString()
        {
            // Serialisation is done by an extension on the list, and the criteria come in
            // control-tree order.
            return criteriaList.ToQueryString();
        }

        public static void FillControls(ControlCollection container)
        {
            FillControls(container, string.Empty);
        }

        /// <summary>
        /// A query string value for a key takes precedence over the default value for the same key.
        /// </summary>
        public static void FillControls(ControlCollection container, string defaultValues)
        {
            Hashtable values = new Hashtable();

            if (!string.IsNullOrEmpty(defaultValues))
            {
                values = UrlFunctions.GetDefaultValues(defaultValues);
            }

            foreach (Control child in container)
            {
                CriteriaStruct struc = CriteriaDictionary.GetCriteriaStruct(child.ID);
                // Registered controls are filled and are not searched for children; any other
                // control is treated as a container and is recursed into further down.
                if (struc.AspControl != string.Empty && !string.IsNullOrEmpty(struc.QSValue))
                {
                    string value = string.Empty;

                    //Controls w/ querystring
                    if (System.Web.HttpContext.Current.Request.QueryString[struc.QSValue] != null)
                    {
                        value = System.Web.HttpContext.Current.Request.QueryString[struc.QSValue].ToString();
                    }
                    else
                    {
                        // Defaults are stored as UrlFunctions.ValueControl entries, keyed by the
                        // same QSValue as the query string.
                        if (values.ContainsKey(struc.QSValue)) value = ((UrlFunctions.ValueControl) values[struc.QSValue]).Value;
                    }

                    if (!string.IsNullOrEmpty(value))
                    {
                        #region DropDownList
                        if (child is DropDownList)
                        {
                            // Setting SelectedValue to a value that is not in a populated list
                            // throws, so the value is only applied when it is present, or when the
                            // list is still empty and ASP.NET holds it back until binding.
                            if (((DropDownList)child).Items.Count == 0 || ((DropDownList)child).Items.FindByValue(value) != null)
                                ((DropDownList)child).SelectedValue = value;
                            //Hack to get the dropdownlists selectedindex to change.
                            ((IPostBackDataHandler)((DropDownList)child)).RaisePostDataChangedEvent();
                            ExpandContainer(child);
                            // Each branch ends with continue, so only the first matching type test
                            // applies; a DropDownList that also implemented IDualControls would
                            // take this branch.
                            continue;
                        }
                        #endregion

                        #region IDualControls
                        if (child is IDualControls)
                        {
                            ((IDualControls) child).LoadValues(value);
                            ExpandContainer(child);
                            continue;
                        }
                        #endregion

                        #region ListBox
                        if (child is ListBox)
                        {
                            char[] separator = CriteriaDictionary.InSeparator.ToCharArray();
                            string[] values2 = value.Split(separator);
                            
                            switch (child.ID)
                            {
                                // For these IDs, existing items that match are selected and
                                // unknown values are skipped, while earlier selections stay in
                                // place.
                                case "ddlMultipleTowns":
                                case "ddlBusinessType":
                                case "ddlTypeSale":
                                case "ddlTowns":
                                case "ddlPropertyStyles":
                                    foreach (string v in values2)
                                    {
                                        ListItem li = ((ListBox)child).Items.FindByValue(v);
                                        if (li != null) li.Selected = true;
                                    }
                                    break;
                                default:
                                    ((ListBox) child).Items.Clear();
                                    foreach (string v in values2)
                                        ((ListBox) child).Items.Add(new ListItem(v, v));
                                    break;
                            }
                            ExpandContainer(child);
                            continue;
                        }
                        #endregion

                        #region TextBox
                        if (child is TextBox)
                        {
                            ((TextBox)child).Text = value;
                            ExpandContainer(child);
                            continue;
                        }
                        #endregion

                        #region HiddenField
                        if (child is HiddenField)
                        {
                            ((HiddenField)child).Value = value;
                            ExpandContainer(child);
                            continue;
                        }
                        #endregion

                        #region CheckBox
                        if (child is CheckBox)
                        {
                            // Convert.ToBoolean accepts "True" or "False" in any case; any other
                            // text throws a FormatException, which is logged here and leaves the
                            // box unchanged.
                            try
                            {
                                ((CheckBox)child).Checked = Convert.ToBoolean(value);
                            }
                            catch(Exception ex)
                            {
                                ObjectDumper.Error(ex);
                            }
                            ExpandContainer(child);
                            continue;
                        }
                        #endregion

                        #region CheckBoxList
                        if (child is CheckBoxList)
                        {
                            // Splits on the comma that CreateQueryString used for CheckBoxList
                            // values; values with no matching item are ignored, and items already
                            // selected stay selected.
                            foreach (string v in value.Split(','))
                            {
                                ListItem li = ((CheckBoxList) child).Items.FindByValue(v);
                                if (li != null) li.Selected = true;
                            }
                            ExpandContainer(child);
                            continue;
                        }
                        #endregion

                        #region RepeaterSelectedItem
                        // The index is -1 when no item's LinkButton has this CommandArgument.
                        // DataBind then re-renders the templates with the new selection, and the
                        // matching item's command handler runs through RaiseRepeaterEvent.
                        if (child is RepeaterSelectedItem)
                        {
                            ((RepeaterSelectedItem) child).SelectedIndex = GetRepeaterSelectedindex((RepeaterSelectedItem) child, value);
                            ((RepeaterSelectedItem) child).DataBind();
                            RaiseRepeaterEvent((RepeaterSelectedItem) child, value);
                            ExpandContainer(child);
                            continue;
                        }
                        #endregion

                        #region RadioButtonList
                        if (child is RadioButtonList)
                        {
                            if (((RadioButtonList) child).Items.Count == 0 || ((RadioButtonList) child).Items.FindByValue(value) != null)
                                ((RadioButtonList) child).SelectedValue = value;
                            ExpandContainer(child);
                            continue;
                        }
                        #endregion
                    }
                }
                else
                {
                    // The unparsed defaultValues string is passed down, so each nested level
                    // parses it again.
                    if (child.Controls != null) FillControls(child.Controls, defaultValues);
                }
            }
        }

        /// <summary>
        /// Checks the control itself first, then each ancestor in turn; if none of them is an
        /// UpdatePanel, nothing is expanded.
        /// </summary>
        public static void ExpandContainer(Control child)
        {
            var panel = child as UpdatePanel;
            if (panel != null)
            {
                FindControlRecursive(panel);
                return;
            }

            if (child.Parent != null) ExpandContainer(child.Parent);
        }

        /// <summary>
        /// Goes depth-first and sets Collapsed to false on every CollapsiblePanelExtender it finds,
        /// without descending into them; it returns null on every path, so callers rely only on
        /// this side effect.
        /// </summary>
        public static Control FindControlRecursive(Control root)
        {
            if (root is AjaxControlToolkit.CollapsiblePanelExtender)
            {
                ((AjaxControlToolkit.CollapsiblePanelExtender) root).Collapsed = false;
                return null;
            }
            foreach (Control c in root.Controls)
            {
                Control t = FindControlRecursive(c);                
            }
            return null;
        }

        /// <summary>
        /// Searches only the direct child controls of each item and compares their text with
        /// value.ToString(); it returns the ItemIndex of the first match, or -1.
        /// </summary>
        public static int GetRepeaterSelectedindex(RepeaterSelectedItem repeater, object value)
        {
            foreach (RepeaterItem ri in repeater.Items)
            {
                foreach (Control ctrl in ri.Controls)
                    if (ctrl is LinkButton)
                        if (((LinkButton) ctrl).CommandArgument == value.ToString()) return ri.ItemIndex;
            }
            return -1;
        }

        /// <summary>
        /// Does the opposite of GetRepeaterSelectedindex: it returns the CommandArgument of the
        /// first LinkButton in the item at this index, or null if that item has none.
        /// </summary>
        public static object GetRepeaterItemValue(RepeaterSelectedItem repeater, int index)
        {
            foreach (Control ctrl in repeater.Items[index].Controls)
                if (ctrl is LinkButton) return ((LinkButton)ctrl).CommandArgument;
            return null;
        }


        public static void RaiseRepeaterEvent(RepeaterSelectedItem repeater, object value)
        {
            // Finds the index once for the check and again for the lookup; every LinkButton in the
            // matching item then gets a postback event with value as its argument, so its command
            // handlers run as if it had been clicked.
            if (GetRepeaterSelectedindex(repeater, value) > -1)
            {
                foreach (Control ctrl in repeater.Items[GetRepeaterSelectedindex(repeater, value)].Controls)
                    if (ctrl is LinkButton) ((IPostBackEventHandler)(LinkButton) ctrl).RaisePostBackEvent(value.ToString());
            }
        }
        #endregion
    }
}
