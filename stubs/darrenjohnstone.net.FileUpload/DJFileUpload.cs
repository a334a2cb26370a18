// Stands in for darrenjohnstone.net.FileUpload's DJFileUpload control (the library is not served by any registry):
// a file field that checks the chosen file in the browser before the form is sent.
using System;
using System.Web;
using System.Web.UI;

namespace darrenjohnstone.net.FileUpload
{
    /// <summary>
    /// A file input; the files it posts are read through <see cref="DJUploadController"/>.
    /// </summary>
    public class DJFileUpload : Control
    {
        /// <summary>
        /// Extensions the file may have, comma-separated (".jpg,.png"); empty takes any file.
        /// </summary>
        public string FileExtensions
        {
            get { return (string)ViewState["FileExtensions"] ?? string.Empty; }
            set { ViewState["FileExtensions"] = value; }
        }

        /// <summary>
        /// True when the form may not be sent without a file.
        /// </summary>
        public bool Required
        {
            get { return (bool?)ViewState["Required"] ?? false; }
            set { ViewState["Required"] = value; }
        }

        /// <summary>
        /// Shown when the chosen file has an extension not in <see cref="FileExtensions"/>.
        /// </summary>
        public string InvalidExtensionMessage
        {
            get { return (string)ViewState["InvalidExtensionMessage"] ?? "Invalid file type."; }
            set { ViewState["InvalidExtensionMessage"] = value; }
        }

        /// <summary>
        /// Shown when the form is sent without a file and one is <see cref="Required"/>.
        /// </summary>
        public string RequiredMessage
        {
            get { return (string)ViewState["RequiredMessage"] ?? "Please select a file."; }
            set { ViewState["RequiredMessage"] = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page.Form != null)
                Page.Form.Enctype = "multipart/form-data";
            if (Required)
            {
                Page.ClientScript.RegisterOnSubmitStatement(GetType(), ClientID,
                    string.Format("if (document.getElementById('{0}').value === '') {{ alert('{1}'); return false; }}",
                        ClientID, HttpUtility.JavaScriptStringEncode(RequiredMessage)));
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (FileExtensions.Length > 0)
            {
                writer.AddAttribute("accept", FileExtensions);
                writer.AddAttribute("onchange", string.Format(
                    "var ok = '{0}'.toLowerCase().split(','), v = this.value.toLowerCase(); " +
                    "if (v && !ok.some(function (x) {{ return v.slice(-x.trim().length) === x.trim(); }})) {{ alert('{1}'); this.value = ''; }}",
                    HttpUtility.JavaScriptStringEncode(FileExtensions), HttpUtility.JavaScriptStringEncode(InvalidExtensionMessage)));
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }
    }
}
