using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI.WebControls;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A range picked in two drop-down lists (a lowest and a highest price, size, ...). Both offer the same values:
    /// those of ListOfElements (a comma list) when it is set, else Elements steps of Iteration above StartValue;
    /// each shown through ElementTextFormat. The first item of each list, with no value, is the open end (its
    /// texts are SetMinText's and MaxValue). The value is "min-max" with an open end left empty, "" when both are.
    /// </summary>
    public class DualDropDown : CompositeControl, IDualControls
    {
        private DropDownList ddlMin;
        private DropDownList ddlMax;

        public int StartValue
        {
            get { return (int?)ViewState["StartValue"] ?? 0; }
            set { ViewState["StartValue"] = value; }
        }

        public int Iteration
        {
            get { return (int?)ViewState["Iteration"] ?? 0; }
            set { ViewState["Iteration"] = value; }
        }

        public int Elements
        {
            get { return (int?)ViewState["Elements"] ?? 0; }
            set { ViewState["Elements"] = value; }
        }

        public string ListOfElements
        {
            get { return (string)ViewState["ListOfElements"]; }
            set { ViewState["ListOfElements"] = value; }
        }

        public string ElementTextFormat
        {
            get { return (string)ViewState["ElementTextFormat"]; }
            set { ViewState["ElementTextFormat"] = value; }
        }

        /// <summary>
        /// The text of the highest list's open end ("No limit").
        /// </summary>
        public string MaxValue
        {
            get { return (string)ViewState["MaxValue"] ?? string.Empty; }
            set { ViewState["MaxValue"] = value; }
        }

        private string MinText
        {
            get { return (string)ViewState["MinText"] ?? string.Empty; }
            set { ViewState["MinText"] = value; }
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            ddlMin = new DropDownList { ID = "ddlMin" };
            ddlMax = new DropDownList { ID = "ddlMax" };
            ddlMin.Items.Add(new ListItem(MinText, string.Empty));
            ddlMax.Items.Add(new ListItem(MaxValue, string.Empty));
            foreach (string value in Values())
            {
                string text = Text(value);
                ddlMin.Items.Add(new ListItem(text, value));
                ddlMax.Items.Add(new ListItem(text, value));
            }
            Controls.Add(ddlMin);
            Controls.Add(ddlMax);
        }

        /// <summary>
        /// The lists are built again from the values just loaded: lists made before (a look through the page's
        /// controls makes them, under Mono before the view state is loaded) hold only the open ends, and the items'
        /// saved state would not fit them.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            if (ChildControlsCreated)
                RecreateChildControls();
        }

        /// <summary>
        /// Builds the lists again from the values set since, keeping what was selected where it is still offered.
        /// </summary>
        public void RecreateControls()
        {
            string selected = GetValue();
            RecreateChildControls();
            LoadValues(selected);
        }

        public void SetMinText(string text)
        {
            MinText = text;
            EnsureChildControls();
            ddlMin.Items[0].Text = text;
        }

        public void ClearSelected()
        {
            EnsureChildControls();
            ddlMin.ClearSelection();
            ddlMax.ClearSelection();
        }

        public string GetValue()
        {
            EnsureChildControls();
            string min = ddlMin.SelectedValue, max = ddlMax.SelectedValue;
            return min.Length == 0 && max.Length == 0 ? string.Empty : min + "-" + max;
        }

        public void LoadValues(string value)
        {
            ClearSelected();
            string[] ends = (value ?? string.Empty).Split(new[] { '-' }, 2);
            Select(ddlMin, ends[0]);
            if (ends.Length > 1)
                Select(ddlMax, ends[1]);
        }

        private static void Select(DropDownList list, string value)
        {
            ListItem item = list.Items.FindByValue(value.Trim());
            if (item != null)
                list.SelectedValue = item.Value;
        }

        private IEnumerable<string> Values()
        {
            if (!string.IsNullOrEmpty(ListOfElements))
                return ListOfElements.Split(',').Select(v => v.Trim()).Where(v => v.Length > 0);
            return Enumerable.Range(1, Math.Max(Elements, 0)).Select(i => (StartValue + i * Iteration).ToString(CultureInfo.InvariantCulture));
        }

        private string Text(string value)
        {
            decimal number;
            if (string.IsNullOrEmpty(ElementTextFormat) || !decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                return value;
            return string.Format(ElementTextFormat, number);
        }
    }
}
