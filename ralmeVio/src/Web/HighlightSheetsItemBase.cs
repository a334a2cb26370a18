/*
 * Base class for highlight-sheet controls. It raises a Print event that carries the selected
 * template, LocalCustomAgentPOC and page orientation, and it keeps these three values in ViewState
 * so they survive postbacks. A print command starts the event, and ClickPrint lets a wrapping
 * control raise a child's event as its own.
 */
namespace ralmeVio.Web
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using ralmeVio.Data.Entities;
    using ralmeVio.CMS.Data.Entities;
    using ralmeVio.CMS;
    using ralmeVio.Data;
    using ralmeVio.Data.DataContext;

    /// <summary>
    /// Summary description for HighlightSheetsItemBase
    /// </summary>
    public class HighlightSheetsItemBase : ItemBase
    {
        public event HighlightSheetPrintHandler Print;
        protected virtual void OnPrint(HighlightSheetPrintEventArgs e)
        {
            if (Print != null)
            {
                Print(this, e);
            }
        }

        protected virtual void ClickPrint(object sender, HighlightSheetPrintEventArgs e)
        {
            OnPrint(e);
        }

        /// <summary>
        /// The command argument is formatted to a string, so a null argument becomes an empty
        /// string.
        /// </summary>
        protected void lnkPrint_Click(object sender, CommandEventArgs e)
        {
            OnPrint(
                new HighlightSheetPrintEventArgs(
                    String.Format("{0}", e.CommandArgument),
                    this.SelectedTemplate,
                    this.LocalCustomAgentPOC,
                    this.PageOrientation));
        }

        protected bool EnablePrintToPdf
        {
            get
            {
                // A missing setting means false. A present value must be "true" or "false" in any
                // case, or bool.Parse throws.
                string print = RewriteUrlHelper.SiteID.Settings().Key("EnablePrintToPdf");
                if (!string.IsNullOrEmpty(print))
                    return bool.Parse(print);
                else
                    return false;
            }
        }

        protected void ShowHeader(string headerName)
        {
            headerName.Show(this);
        }

        public string SelectedTemplate
        {
            get
            {
                // The first read stores an empty string, so the getter never returns null.
                if (ViewState["SelectedTemplate"] == null)
                    ViewState["SelectedTemplate"] = String.Empty;

                return (string)ViewState["SelectedTemplate"];
            }
            set
            {
                ViewState["SelectedTemplate"] = value;
            }
        }

        public string LocalCustomAgentPOC
        {
            get
            {
                if (ViewState["CustomAgentPOC"] == null)
                    ViewState["CustomAgentPOC"] = String.Empty;

                return (string)ViewState["CustomAgentPOC"];
            }
            set
            {
                ViewState["CustomAgentPOC"] = value;
            }
        }

        public NReco.PdfGenerator.PageOrientation PageOrientation
        {
            get
            {
                // Defaults to Landscape on first read and stores that default.
                if (ViewState["PageOrientation"] == null)
                    ViewState["PageOrientation"] = NReco.PdfGenerator.PageOrientation.Landscape;

                return (NReco.PdfGenerator.PageOrientation)ViewState["PageOrientation"];
            }
            set
            {
                ViewState["PageOrientation"] = value;
            }
        }
    }
}
