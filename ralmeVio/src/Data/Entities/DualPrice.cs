using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A price range typed in two price boxes; its value is "min-max" with the group separators taken out, an
    /// empty box leaving its end open ("250000-"), and "" when both are empty.
    /// </summary>
    public class DualPrice : CompositeControl, IDualControls
    {
        private PriceBox txtMin;
        private PriceBox txtMax;

        protected override void CreateChildControls()
        {
            Controls.Clear();
            txtMin = new PriceBox { ID = "txtMin" };
            txtMax = new PriceBox { ID = "txtMax" };
            Controls.Add(txtMin);
            Controls.Add(new LiteralControl(" - "));
            Controls.Add(txtMax);
        }

        public string GetValue()
        {
            EnsureChildControls();
            string min = Number(txtMin.Text), max = Number(txtMax.Text);
            return min.Length == 0 && max.Length == 0 ? string.Empty : min + "-" + max;
        }

        public void LoadValues(string value)
        {
            EnsureChildControls();
            string[] ends = (value ?? string.Empty).Split(new[] { '-' }, 2);
            txtMin.Text = ends[0].Trim();
            txtMax.Text = ends.Length > 1 ? ends[1].Trim() : string.Empty;
        }

        public void ClearValues()
        {
            LoadValues(string.Empty);
        }

        private static string Number(string text)
        {
            return (text ?? string.Empty).Replace(NumberFormatInfo.CurrentInfo.CurrencyGroupSeparator, "").Trim();
        }
    }
}
