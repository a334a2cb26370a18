/*
 * Event data for a modal popup: the template to load, its arguments, a title, and a DoNotShowMe
 * flag that defaults to false.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ralmeVio.Web
{
  [Serializable]
  public class ModalPopupEventArgs : EventArgs
  {
    /// <summary>
    /// Chains to the full constructor with an empty title.
    /// </summary>
    public ModalPopupEventArgs(string templateToLoad, string templateArguments)
      : this(templateToLoad, templateArguments, string.Empty)
    {
 
    }

    public ModalPopupEventArgs(string templateToLoad, string templateArguments, string popupTitle)
    {
      TemplateToLoad = templateToLoad;
      TemplateArguments = templateArguments;
      PopupTitle = popupTitle;
    }

    public string TemplateToLoad { get; set; }
    public string TemplateArguments { get; set; }
    public string PopupTitle { get; set; }
    public bool DoNotShowMe { get; set; }
  }
}
