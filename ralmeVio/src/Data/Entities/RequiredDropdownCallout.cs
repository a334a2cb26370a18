using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A drop-down list that is its own required-field validator: while RequireValidation is on and it is shown, the
    /// page is invalid until an item with a value is selected, and the error message is shown beside it.
    /// </summary>
    public class RequiredDropdownCallout : DropDownList, IValidator
    {
        public RequiredDropdownCallout()
        {
            RequireValidation = true;
            IsValid = true;
        }

        public bool RequireValidation
        {
            get { return (bool)ViewState["RequireValidation"]; }
            set { ViewState["RequireValidation"] = value; }
        }

        public string ErrorMessage
        {
            get { return (string)ViewState["ErrorMessage"] ?? "*"; }
            set { ViewState["ErrorMessage"] = value; }
        }

        public bool IsValid { get; set; }

        public void Validate()
        {
            IsValid = !RequireValidation || !Visible || SelectedValue.Length > 0;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null)
                Page.Validators.Add(this);
        }

        protected override void OnUnload(EventArgs e)
        {
            if (Page != null)
                Page.Validators.Remove(this);
            base.OnUnload(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            if (!IsValid)
                writer.Write("<span class=\"callout\">{0}</span>", HttpUtility.HtmlEncode(ErrorMessage));
        }
    }
}
