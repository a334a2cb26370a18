/*
 * Implements ITemplate by loading a user control from the path given to the constructor.
 * InstantiateIn loads it through a new Page object and copies this template's selected template,
 * LocalCustomAgentPOC and orientation onto it. It wires the control's Print event to ClickPrint,
 * so the event is raised again to this template's own subscribers.
 */
namespace ralmeVio.Web
{
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using ralmeVio.Data.DataContext;

    /// <summary>
    /// Summary description for HighlightSheetsControlTemplate
    /// </summary>
    public class HighlightSheetsControlTemplate : HighlightSheetsItemBase, ITemplate
    {
        private string modalPopupTriggerControl;

        public HighlightSheetsControlTemplate(string modalPopupTriggerControl)
        {
            this.modalPopupTriggerControl = modalPopupTriggerControl;
        }

        public void InstantiateIn(Control container)
        {
            // The loaded control must derive from HighlightSheetsItemBase; otherwise the as-cast
            // yields null and the next line throws.
            HighlightSheetsItemBase control = (new System.Web.UI.Page())
            .LoadControl(this.modalPopupTriggerControl) as HighlightSheetsItemBase;

            control.ID = "highlightSheetsControlTemplate";
            control.Print += new HighlightSheetPrintHandler(this.ClickPrint);
            control.SelectedTemplate = this.SelectedTemplate;
            control.LocalCustomAgentPOC = this.LocalCustomAgentPOC;
            control.PageOrientation = PageOrientation;

            container.Controls.Add(control);
        }
    }
}
