using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ralmeVio.Web
{
  /// <summary>
  /// this is supposed to provide support in the loading of a modal popup into a page
  /// <remarks>This control provides a modalpopup support for such things
  /// as showing notes, desctiption of a listing for popup without reloading the page</remarks>
  /// </summary>
  public class ModalPopupTriggerControl : syriVoModuleBase
  {
    public event ModalPopupHandler Show;
    protected virtual void OnShow(ModalPopupEventArgs e)
    {
      if (Show != null)
        Show(this, e);
    }

    /// <summary>
    /// Raises this control's Show event again, so a nested control's popup request reaches the
    /// outer subscribers.
    /// </summary>
    protected virtual void ShowPopup(object sender, ModalPopupEventArgs e) { OnShow(e); }

    public event ModalPopupHandler Exit;
    protected virtual void OnExit(ModalPopupEventArgs e)
    {
      if (Exit != null)
        Exit(this, e);
    }

    public void ExitPopup(object sender, ModalPopupEventArgs e) { OnExit(e); }

    /// <summary>
    /// Gets or sets Text to show
    /// </summary>
    public virtual string Text
    {
      get
      {
        if (ViewState["Text"] == null)
          ViewState["Text"] = string.Empty;
        return (string)ViewState["Text"];
      }
      set
      {
        ViewState["Text"] = value;
      }
    }
  }

  public class ModalPopupTriggerControlTemplate : ModalPopupTriggerControl, ITemplate
  {
    private string modalPopupTriggerControl;

    public ModalPopupTriggerControlTemplate(string modalPopupTriggerControl)
     {
       this.modalPopupTriggerControl = modalPopupTriggerControl;
     }

    public void InstantiateIn(Control container)
    {
       // A throwaway Page is made only to get LoadControl; the loaded control is added to the
       // container, not to this page.
       var placeHolderControl = new Page();
       // The path must name a ModalPopupTriggerControl; if the cast fails, custControl is null and
       // the next line throws.
       ModalPopupTriggerControl custControl = placeHolderControl.LoadControl(this.modalPopupTriggerControl) as ModalPopupTriggerControl;
       // Every instance gets the same ID; each repeater item is its own naming container, so the
       // ids do not clash.
       custControl.ID = "modalPopupTriggerControl";
       // The loaded control's events are passed on through this template's Show and Exit, to which
       // ListingPage subscribes.
       custControl.Show += new ModalPopupHandler(ShowPopup);
       custControl.Exit += new ModalPopupHandler(ExitPopup);
       container.Controls.Add(custControl);
    }
  }
}
