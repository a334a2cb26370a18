using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A range of dates typed in two date boxes (in the request culture's short dates); its value is "from-to" in
    /// invariant short dates ("03/01/2024-03/31/2024"), an empty or unreadable box leaving its end open, and ""
    /// when neither end is given.
    /// </summary>
    public class DualDates : CompositeControl, IDualControls
    {
        private DateBox txtFrom;
        private DateBox txtTo;

        protected override void CreateChildControls()
        {
            Controls.Clear();
            txtFrom = new DateBox { ID = "txtFrom" };
            txtTo = new DateBox { ID = "txtTo" };
            Controls.Add(txtFrom);
            Controls.Add(new LiteralControl(" - "));
            Controls.Add(txtTo);
        }

        public string GetValue()
        {
            EnsureChildControls();
            string from = Convert(txtFrom.Text, CultureInfo.CurrentCulture, CultureInfo.InvariantCulture);
            string to = Convert(txtTo.Text, CultureInfo.CurrentCulture, CultureInfo.InvariantCulture);
            return from.Length == 0 && to.Length == 0 ? string.Empty : from + "-" + to;
        }

        public void LoadValues(string value)
        {
            EnsureChildControls();
            string[] ends = (value ?? string.Empty).Split(new[] { '-' }, 2);
            txtFrom.Text = Convert(ends[0], CultureInfo.InvariantCulture, CultureInfo.CurrentCulture);
            txtTo.Text = ends.Length > 1 ? Convert(ends[1], CultureInfo.InvariantCulture, CultureInfo.CurrentCulture) : string.Empty;
        }

        public void ClearValues()
        {
            LoadValues(string.Empty);
        }

        /// <summary>
        /// The date of the text read in one culture as a short date of the other; "" when the text is no date.
        /// </summary>
        private static string Convert(string text, CultureInfo from, CultureInfo to)
        {
            DateTime date;
            return DateTime.TryParse((text ?? string.Empty).Trim(), from, DateTimeStyles.None, out date) ? date.ToString("d", to) : string.Empty;
        }
    }
}
