/*
 * Moves search values between a web form's control tree and query-string criteria.
 * CreateQueryString walks every control depth-first, reads the value of each supported input, maps
 * the control ID to a criterion through CriteriaDictionary, keeps one criterion per database
 * field, and serialises the list. FillControls goes the other way: it parses "key=value&..."
 * defaults into a Hashtable of ValueControl, lets the current request's query string override
 * those defaults, writes each value into its control, records the receiving control's client ID in
 * the table, and expands every collapsible panel that encloses a filled control. The repeater
 * helpers find an item by its LinkButton CommandArgument and raise that button's postback as if it
 * had been clicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.Components;
using AjaxControlToolkit;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web;
using SearchType = ralmeVio.Data.Entities.SearchType;

public static class UrlFunctions
{
    private static void AddCriteria(this List<Criteria> criteriaList, Criteria toAdd)
    {
        // Criteria are keyed by DBObject and the first one added wins, so the order of the
        // AddCriteria calls decides which value survives.
        if (!criteriaList.Any(c => c.ObjectKey.DBObject == toAdd.ObjectKey.DBObject))
            criteriaList.Add(toAdd);
    }

    public static string CreateQueryString(ControlCollection container)
    {
        List<ralmeVio.DataCore.Criteria> criteriaList = new List<ralmeVio.DataCore.Criteria>();
        string str = GetQueryString(container, criteriaList);
        return str;
    }

    private static string GetQueryString(ControlCollection container, List<Criteria> criteriaList)
    {
        CreateCriteriaList(container, criteriaList);
        return ToQueryString(criteriaList);
    }

    /// <summary>
    /// Each control is run through every type test independently, and its children are visited
    /// after it; the foreclosure and shortsale branches use continue, which also skips the
    /// recursion for that control.
    /// </summary>
    public static void CreateCriteriaList(ControlCollection container, List<Criteria> criteriaList)
    {
        //get all control
        foreach (Control ctrl in container)
        {

            if (ctrl is DropDownList && ctrl.Visible)
            {
                // Choosing the foreclosure or shortsale sub-type (case-insensitive) becomes a flag
                // criterion with value "true" in place of the list's own value.
                if (ctrl.ID == "ddlPropertySubTypes" && ((DropDownList)ctrl).SelectedValue.ToString().ToLower().Equals("foreclosure"))
                {
                    AddCriteria("IsForeclose", "true", criteriaList);
                    continue;
                }
                else
                    if (ctrl.ID == "ddlPropertySubTypes" && ((DropDownList)ctrl).SelectedValue.ToString().ToLower().Equals("shortsale"))
                    {
                        AddCriteria("IsShortsale", "true", criteriaList);
                        continue;
                    }
                    else
                        AddCriteria(ctrl.ID, ((DropDownList)ctrl).SelectedValue, criteriaList);
            }
            if (ctrl is ListBox && ctrl.Visible)
                AddCriteria(ctrl.ID, ((ListBox)ctrl).Items, CriteriaDictionary.InSeparator, criteriaList);
            if (ctrl is TextBox && ctrl.Visible)
                AddCriteria(ctrl.ID, ((TextBox)ctrl).Text, criteriaList);
            // Unchecked boxes add nothing; a checked box adds "True", the text of bool.ToString.
            if (ctrl is CheckBox && ctrl.Visible)
                if (((CheckBox)ctrl).Checked)
                    AddCriteria(ctrl.ID, ((CheckBox)ctrl).Checked.ToString(), criteriaList);
            // Unlike the other control types, this one is read without checking Visible.
            if (ctrl is RepeaterSelectedItem)
                AddCriteria(ctrl.ID, ((RepeaterSelectedItem)ctrl).SelectedValue.ToString(), criteriaList);
            if (ctrl is RadioButtonList && ctrl.Visible)
                AddCriteria(ctrl.ID, ((RadioButtonList)ctrl).SelectedValue, criteriaList);
            if (ctrl is IDualControls && ctrl.Visible)
                AddCriteria(ctrl.ID, ((IDualControls)ctrl).GetValue(), criteriaList);
            if (ctrl.Controls != null)
                CreateCriteriaList(ctrl.Controls, criteriaList);
        }
    }

    /// <summary>
    /// Joins item values with the separator: only selected ones for listboxes that keep their
    /// options, all of them otherwise. For items a, b, c this gives "a" + sep + "b" + sep + "c".
    /// An empty list yields an empty string, which adds no criterion.
    /// </summary>
    private static void AddCriteria(string aspObject, ListItemCollection list, string separator, List<Criteria> criteriaList)
    {
        IEnumerable<ListItem> items = list.Cast<ListItem>();
        if (aspObject == "ddlMultiplePropertyStyles" || aspObject == "ddlMultipleTowns" || aspObject == "ddlBusinessType" || aspObject == "ddlTypeSale")
            items = items.Where(i => i.Selected);
        string value = string.Join(separator, items.Select(i => i.Value).ToArray());

        AddCriteria(aspObject, value, criteriaList);
    }

    /// <summary>
    /// Key is the database field to search and Value is the query-string name; any search type
    /// other than these three falls back to the street address.
    /// </summary>
    private static KeyValuePair<string, string> SearchByKeyword(SearchType searchType)
    {
        switch (searchType)
        {
            case SearchType.Neighborhood:
                return new KeyValuePair<string, string>("Property.Address.City", "AuxCity");
            case SearchType.ListingName:
                return new KeyValuePair<string, string>("ListingName", "ListingName");
            case SearchType.Zip:
                return new KeyValuePair<string, string>("Property.Address.Zip", "AuxZip");
            default:
                return new KeyValuePair<string, string>("StreetAddress", "StreetAddress");
        }
    }

    /// <summary>
    /// A null or empty value adds nothing, so blank inputs never reach the query string.
    /// </summary>
    private static void AddCriteria(string aspObject, string value, List<Criteria> criteriaList)
    {
        if (!string.IsNullOrEmpty(value))
        {
            // The keyword box is first added under the field chosen by the detected search type;
            // the dictionary entry below is then dropped by the DBObject check if it names the
            // same field.
            if (aspObject == "txtKeyword")
            {
                KeyValuePair<string, string> kvp = SearchByKeyword(Listing.GetKeywordSearchType(value, RewriteUrlHelper.SiteID));
                Criteria criteria = new Criteria();
                criteria.Value = value;
                criteria.ObjectKey = new CriteriaStruct()
                                         {
                                             DBObject = kvp.Key,
                                             Operand = Operand.None,
                                             QSValue = kvp.Value
                                         };
                AddCriteria(criteriaList, criteria);


            }
            CriteriaStruct cs = CriteriaDictionary.GetCriteriaStruct(aspObject);
            // Control IDs that have no dictionary entry with a non-empty AspControl are ignored.
            if (cs.AspControl != null && cs.AspControl != string.Empty)
            {
                Criteria criteria = new Criteria();
                criteria.Value = value;
                criteria.ObjectKey = cs;
                AddCriteria(criteriaList, criteria);

            }

        }

    }

    private static string ToQueryString(List<Criteria> criteriaList)
    {
        return CriteriaExtensions.ToQueryString(criteriaList);
    }


    /// <summary>
    /// Walks from the control up through all of its ancestors. For every Panel, the first three
    /// characters of its ID are swapped for "cpe", so panel "pnlPrice" expands extender "cpePrice".
    /// </summary>
    public static void ExpandContainer(Control child)
    {

        Control parent = child;
        if (parent != null)
        {
            if (parent is Panel)
            {
                Expand("cpe" + parent.ID.Remove(0, 3), child.Page);
            }

        }
        if (child.Parent != null)
            ExpandContainer(child.Parent);
    }

    public static void Expand(string cpeIDToExpand, Page container)
    {
        // The extender is searched for under the whole page; if none is found, nothing happens.
        CollapsiblePanelExtender cpe = Helper.FindControl<CollapsiblePanelExtender>(container, cpeIDToExpand);

        if (cpe != null)
        {
            // The advanced-search extender is never expanded from here.
            if (!cpeIDToExpand.Equals("cpeAdvancedSearch"))
                cpe.Collapsed = false;
        }
    }

    /// <summary>
    /// Holds a value and the client ID of the control it was written to; entries parsed from
    /// defaults have no ControlId until a matching control is filled.
    /// </summary>
    public class ValueControl
    {
        public string Value;
        public string ControlId;
    }

    /// <summary>
    /// "a=1&amp;b=2&amp;&amp;c" gives a→"1", b→"2" and c→"". Empty pieces are removed when
    /// splitting on '=', so "=x" gives key "x" with an empty value, and "a=1=2" keeps only "1".
    /// When a key repeats, the first occurrence is kept.
    /// </summary>
    public static Hashtable GetDefaultValues(string defaultValues)
    {
        Hashtable hash = new Hashtable();
        if (string.IsNullOrEmpty(defaultValues))
            return hash;
        char[] separator = new char[] { '&' };
        string[] values = defaultValues.Split(separator);
        foreach (string valueControl in values)
        {
            if (!valueControl.Equals(string.Empty))
            {
                string key = string.Empty;
                string value = string.Empty;

                string[] data = valueControl.Split(new char[]{'='},StringSplitOptions.RemoveEmptyEntries);
                if (data.Length == 0)
                    continue;
                key = data[0];
                value = data.Length > 1 ? data[1] : string.Empty;

                if (!hash.ContainsKey(key) && !string.IsNullOrEmpty(key))//evitar el error con dictionary cuando hay key repetidas
                    hash.Add(key, new ValueControl() { Value = value });
            }
        }
        return hash;
    }

    public static void FillControls(ControlCollection container, Hashtable hash)
    {
        foreach (Control ctrl in container)
        {
            // Every control whose ID starts with "txtMLS" shares the single "txtMLS" dictionary
            // entry.
            CriteriaStruct cStruct = CriteriaDictionary.GetCriteriaStruct(ctrl.ID);
            if (!String.IsNullOrEmpty(ctrl.ID) && ctrl.ID.StartsWith("txtMLS"))
            {
                cStruct = CriteriaDictionary.GetCriteriaStruct("txtMLS");
            }
            if (cStruct.AspControl != string.Empty && !string.IsNullOrEmpty(cStruct.QSValue))
            {


                string value = string.Empty;

                // For MLS boxes, the query value is only stored in the table, tagged
                // "SearchByMlsIdNumber", together with a PropertyTypeName of "mls-id". The local
                // value stays empty, so the box itself is not filled here, and only the first such
                // box adds the entries.
                if (ctrl.ID.StartsWith("txtMLS") && (HttpContext.Current.Request.QueryString[cStruct.QSValue] != null))
                {
                    if (!hash.ContainsKey(cStruct.QSValue))
                    {
                        hash.Add(cStruct.QSValue, new ValueControl()
                        {
                            Value = HttpContext.Current.Request.QueryString[cStruct.QSValue],
                            ControlId = "SearchByMlsIdNumber"
                        });

                        if (!hash.ContainsKey("PropertyTypeName"))//evitar el error con dictionary cuando hay key repetidas
                            hash.Add("PropertyTypeName", new ValueControl() { Value = "mls-id", ControlId = "PropertyTypeName" });
                    }
                } 
                else if (HttpContext.Current.Request.QueryString[cStruct.QSValue] != null)
                {
                    value = HttpContext.Current.Request.QueryString[cStruct.QSValue];
                    if (hash.ContainsKey(cStruct.QSValue))
                        hash[cStruct.QSValue] = new ValueControl()
                        {
                            Value = value,
                            ControlId = ctrl.ClientID
                        };
                    else
                        hash.Add(cStruct.QSValue, new ValueControl()
                        {
                            Value = value,
                            ControlId = ctrl.ClientID
                        });
                }
                else if (hash.ContainsKey(cStruct.QSValue))
                {
                    value = ((ValueControl)hash[cStruct.QSValue]).Value;
                    hash[cStruct.QSValue] = new ValueControl()
                    {
                        Value = value,
                        ControlId = ctrl.ClientID
                    };
                }
                // Empty values leave the control untouched. Most branches end with continue, which
                // skips recursion into that control's children; the repeater and radio-list
                // branches fall through to it.
                if (!string.IsNullOrEmpty(value))
                {
                    if (ctrl is DropDownList)
                    {
                        // A foreclosure or shortsale sub-type also ticks the matching flag
                        // checkbox, searched for anywhere on the page.
                        if (ctrl.ID == "ddlPropertySubTypes" && value.ToLower().Equals("foreclosure"))
                        {
                            CheckBox chk = (CheckBox)Helper.FindControlRecursive(ctrl.Page, "chkIsForeclose");
                            if (chk != null) chk.Checked = true;
                        }
                        if (ctrl.ID == "ddlPropertySubTypes" && value.ToLower().Equals("shortsale"))
                        {
                            CheckBox chk = (CheckBox)Helper.FindControlRecursive(ctrl.Page, "chkIsShortsale");
                            if (chk != null) chk.Checked = true;
                        } 
                        // The lookup and the selection both use the lowercased value, so an item
                        // only matches if its value is stored in lowercase. Raising the changed
                        // event afterwards lets handlers for that list run as though the user had
                        // picked the item.
                        if (((DropDownList)ctrl).Items.FindByValue(value.ToLower()) != null)
                        {
                            ((DropDownList)ctrl).SelectedValue = value.ToLower();
                            ((IPostBackDataHandler)(DropDownList)ctrl).RaisePostDataChangedEvent();
                        }
                        ExpandContainer(ctrl);
                        continue;
                    }
                    else if (ctrl is IDualControls)
                    {
                        ((IDualControls)ctrl).LoadValues(value);
                        ExpandContainer(ctrl);
                        continue;
                    }
                    else if (ctrl is ListBox)
                    {
                        // Each character of the separator string acts as its own split point.
                        char[] charResult = CriteriaDictionary.InSeparator.ToCharArray();
                        string[] valuesArr = value.Split(charResult);
                        // The four multi-select lists keep their options and only mark the
                        // matching ones as selected, mirroring how they are read. Any other list
                        // box is rebuilt so that it holds exactly the incoming values.
                        switch (ctrl.ID)
                        {
                            case "ddlMultiplePropertyStyles":
                            case "ddlMultipleTowns":
                            case "ddlBusinessType":
                            case "ddlTypeSale":
                                foreach (string sValue in valuesArr)
                                {
                                    ListItem item = ((ListBox)ctrl).Items.FindByValue(sValue);
                                    if (item != null) item.Selected = true;
                                }
                                break;
                            default:
                                ((ListBox)ctrl).Items.Clear();
                                foreach (string sValue in valuesArr)
                                    ((ListBox)ctrl).Items.Add(new ListItem(sValue, sValue));
                                break;
                        }

                        ExpandContainer(ctrl);
                        continue;
                    }
                    else if (ctrl is HiddenField)
                    {
                        ((HiddenField)ctrl).Value = value;
                        // Hidden fields are set without expanding any panel.
                        continue;
                    }
                    else if (ctrl is TextBox)
                    {
                        ((TextBox)ctrl).Text = value;
                        ExpandContainer(ctrl);
                        continue;
                    }
                    else if (ctrl is CheckBox)
                    {
                        // Convert.ToBoolean accepts "True" or "false" in any case; any other text
                        // throws, the error is logged, and the box keeps its state.
                        try
                        {
                            ((CheckBox)ctrl).Checked = Convert.ToBoolean(value);
                        }
                        catch (Exception e)
                        {
                            ObjectDumper.Error(e);
                        }
                        ExpandContainer(ctrl);
                        continue;
                    }
                    else if (ctrl is RepeaterSelectedItem)
                    {
                        ((RepeaterSelectedItem)ctrl).SelectedIndex = GetRepeaterSelectedindex((RepeaterSelectedItem)ctrl, value);
                        ((RepeaterSelectedItem)ctrl).DataBind();
                        RaiseRepeaterEvent((RepeaterSelectedItem)ctrl, value);
                        ExpandContainer(ctrl);


                    }
                    else if (ctrl is RadioButtonList)
                    {
                        if (ctrl.ID == "rbAddedDate")
                        {
                            // Normalises a date such as "1/5/2020" to "01-05-2020" so it matches
                            // the radio list's item values. A missing match selects nothing.
                            value = value.Replace("/", "-");
                            string[] values = value.Split(new char[] { '-' });
                            string result = string.Empty;
                            foreach (string pv in values)
                            {
                                if (pv.Length == 1)
                                    result += string.Format("{0}-", "0" + pv);
                                else
                                    result += string.Format("{0}-", pv);
                            }
                            if (result.EndsWith("-")) result = result.Substring(0, result.LastIndexOf("-"));


                            value = result;
                        }
                        // If the value, after any normalisation, matches no item, the current
                        // selection is left as it is.
                        if (((RadioButtonList)ctrl).Items.FindByValue(value) != null)
                            ((RadioButtonList)ctrl).SelectedValue = value;
                        ExpandContainer(ctrl);

                    }

                }
            }
            if (ctrl.Controls != null)
                FillControls(ctrl.Controls, hash);
        }
    }





    /// <summary>
    /// Returns the table so the caller can see which value went to which client ID; with no
    /// defaults, only query-string values are applied.
    /// </summary>
    public static Hashtable FillControls(ControlCollection container, string defaultValues)
    {
        Hashtable hash = new Hashtable();
        if (!string.IsNullOrEmpty(defaultValues))
        {
            hash = UrlFunctions.GetDefaultValues(defaultValues);
        }
        UrlFunctions.FillControls(container, hash);
        return hash;

    }

  

    /// <summary>
    /// Compares each LinkButton's CommandArgument with value.ToString(), ignoring case under the
    /// current culture, and returns the ItemIndex of the first match, or -1 if there is none.
    /// </summary>
    public static int GetRepeaterSelectedindex(RepeaterSelectedItem repeater, object value)
    {
        foreach (RepeaterItem item in repeater.Items)
        {
            foreach (Control ctrl in item.Controls)
                if (ctrl is LinkButton)
                      if(((LinkButton)ctrl).CommandArgument.Equals(value.ToString(), StringComparison.CurrentCultureIgnoreCase))
                        return item.ItemIndex;
        }
        return -1;

    }

    /// <summary>
    /// Returns the CommandArgument of the first LinkButton in the item at that index. An index out
    /// of range is caught and logged, and the method returns null; it also returns null if the item
    /// has no LinkButton.
    /// </summary>
    public static object GetRepeaterItemValue(RepeaterSelectedItem repeater, int index)
    {
        try
        {
            foreach (Control ctrl in repeater.Items[index].Controls)
                if (ctrl is LinkButton)
                    return ((LinkButton)ctrl).CommandArgument;
        }
        catch (Exception e)
        {
            ObjectDumper.Error(e);
            return null;
        }
        return null;

    }

    /// <summary>
    /// Looks up the matching item and raises a postback, with the value as its argument, on every
    /// LinkButton in that item, which runs the same handlers a click would.
    /// </summary>
    public static void RaiseRepeaterEvent(RepeaterSelectedItem repeater, object value)
    {
        if (GetRepeaterSelectedindex(repeater, value) > -1)
        {
            foreach (Control ctrl in repeater.Items[GetRepeaterSelectedindex(repeater, value)].Controls)
                if (ctrl is LinkButton)
                    ((IPostBackEventHandler)(LinkButton)ctrl).RaisePostBackEvent(value.ToString());
        }

    }
}
