/*
 * Renders a reCAPTCHA widget plus a paired CustomValidator when the site's EnableReCaptcha setting
 * is "On", and checks the user's answer on the server. CreateChildControls adds the validator and
 * registers a startup script that loads the widget and supplies the client validation function.
 * RenderContents writes the placeholder div that the script finds by its data-re-captcha-widget
 * attribute. The validator's data-re-captcha-validator attribute holds the same ClientID-based
 * value, which ties each validator to its own widget when a page holds several. Validate sends the
 * posted response token and the private key to the service and returns its success flag.
 */
using ralmeVio.CMS.Data.Entities;
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ralmeVio.Web.Components
{
    /// <summary>
    /// Maps only the success field of the verification reply, the one value Validate reads.
    /// </summary>
    public class GoogleVerificationResponseOutput
    {
        public bool success { get; set; }
    }
    [ToolboxData("<{0}:GoogleReCaptcha runat=server></{0}:GoogleReCaptcha>")]
    public class GoogleReCaptcha : WebControl
    {
        /// <summary>
        /// Used as the ID of every script element built by ScriptToInclude.
        /// </summary>
        string JsKeyInclude = "reCaptchaScript_Include";

        /// <summary>
        /// Key for RegisterStartupScript. A second registration with the same type and key adds
        /// nothing, so several controls on one page emit the script once.
        /// </summary>
        string JsKeyValidate = "reCaptchaScript_Validate";

        /// <summary>
        /// Form field that carries the widget's token on postback; Validate reads it from the
        /// request.
        /// </summary>
        string ValidateResponseField = "g-recaptcha-response";

        /// <summary>
        /// The service's address (script and verification), from the ReCaptchaUrl appSetting.
        /// </summary>
        string ReCaptchaUrl => ConfigurationManager.AppSettings["ReCaptchaUrl"] ?? "https://www.google.com/recaptcha/";

        private CustomValidator fieldValidator;

        public bool CaptchaEnabled
        {
            get
            {
                // Read from the site settings on every access. A missing setting, or any value
                // other than exactly "On" (case-sensitive), counts as off.
                var captchaEnabled = CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID).FirstOrDefault(ss => ss.Key == "EnableReCaptcha");
                return captchaEnabled != null && "On".Equals(captchaEnabled.Value);
            }
        }

        public string ErrorMessage
        {
            get;
            set;
        }

        public string ValidationGroup
        {
            get;
            set;
        }

        /// <summary>
        /// Created on first access and then reused, so CreateChildControls and Render work on the
        /// same instance. ErrorMessage and ValidationGroup are copied at that moment, so values set
        /// later do not reach the validator.
        /// </summary>
        private CustomValidator FieldValidator
        {
            get
            {
                if (fieldValidator == null)
                {
                    fieldValidator = new CustomValidator();
                    fieldValidator.ID = this.ID + "_fieldValidator";
                    // This value equals the data-re-captcha-widget attribute written by
                    // RenderContents. ValidateReCaptchaClientResponse uses it to find this
                    // validator's widget.
                    fieldValidator.Attributes.Add("data-re-captcha-validator", this.ClientID + "_widgetId");
                    fieldValidator.ErrorMessage = ErrorMessage;
                    fieldValidator.ValidationGroup = ValidationGroup;
                    fieldValidator.ClientValidationFunction = ("ValidateReCaptchaClientResponse");                    
                }
                return fieldValidator;
            }
            set { fieldValidator = value; }
        }

        protected override void RenderContents(HtmlTextWriter output)
        {
            
            if (CaptchaEnabled)
            {
                // Both the id and the data attribute derive from ClientID. For example, ClientID
                // "ctl00_Captcha" gives the id ctl00_Captcha_contactUsRecaptcha and the widget key
                // ctl00_Captcha_widgetId.
                string captchaContents = "<div id=\"" + this.ClientID + "_contactUsRecaptcha\" data-re-captcha-widget=\"" + this.ClientID + "_widgetId\"></div>";                
                
                output.Write(captchaContents);
            }
        }

        /// <summary>
        /// Builds a script element with an optional src, an inline body and async/defer flags; its
        /// ID is always JsKeyInclude.
        /// </summary>
        private HtmlGenericControl ScriptToInclude(string src, string content, bool async = false, bool defer = false)
        {
            HtmlGenericControl script = new HtmlGenericControl("script");
            script.ID = JsKeyInclude;
            script.Attributes.Add("type", "text/javascript");
            if (!string.IsNullOrEmpty(src))
                script.Attributes.Add("src", src);
            if (!string.IsNullOrEmpty(content))
                script.InnerHtml = content;
            if (async)
                script.Attributes.Add("async", "");
            if (defer)
                script.Attributes.Add("defer", "");

            return script;
        }
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            if (CaptchaEnabled)
            {
                Controls.Add(FieldValidator);
                // Without the ReCaptchaKey appSetting the validator is still added, but no script
                // is registered.
                var captchaKey = ConfigurationManager.AppSettings["ReCaptchaKey"];
                if (captchaKey != null)
                {                    
                    // Braces are doubled because this text passes through string.Format with the
                    // site key as {0} and the service address as {1}; a single added brace makes Format throw FormatException.
                    // The script needs jQuery on the page. It renders at once if grecaptcha is
                    // loaded, and otherwise loads api.js with explicit rendering and
                    // renderReCaptcha as the onload callback.
                    var scripts = 
                        @"
                        function initializeReCaptcha(){{
                            if(typeof grecaptcha !== 'undefined'){{
                                renderReCaptcha();
                            }}
                            else
                            {{
                                var headTag = document.getElementsByTagName('head')[0];
                                var jqTag = document.createElement('script');
                                jqTag.type = 'text/javascript';
                                jqTag.src = '{1}api.js?onload=renderReCaptcha&render=explicit';
                                headTag.appendChild(jqTag);
                            }}
                        }}

                        function renderReCaptcha(){{
                            $('[data-re-captcha-widget]').each(function(index, value){{
                                var widget = grecaptcha.render($(value).prop('id'), {{
                                    'sitekey' : '{0}'
                                }});
                                $(value).data('widget', widget);
                            }});
                        }}
                        function ValidateReCaptchaClientResponse(sender, args) {{   
                            var widget = $('[data-re-captcha-widget=' + $('#' + sender.id).data('re-captcha-validator') + ']').data('widget');

                            var reCaptchaResponse = grecaptcha.getResponse(widget);
                                if (reCaptchaResponse === '')
                                    args.IsValid = false;  // field is empty
                                else
                                    args.IsValid = true;  // field is validated
                        }}

                        $(document).ready(function(){{
                            initializeReCaptcha();
                        }});
                    ";
                    // {0} receives the site key and {1} the service address. The address is joined
                    // to "api.js" and to "api/siteverify" with no separator, so it needs a
                    // trailing slash.
                    ScriptManager.RegisterStartupScript(this.Parent.Page,this.Parent.Page.GetType(), JsKeyValidate, string.Format(scripts, captchaKey, ReCaptchaUrl), true);
                }
            }
        }

        protected override void Render(HtmlTextWriter output)
        {
            // In the designer, child controls may not have been built yet, so they are created
            // here before rendering.
            if (this.Site != null && this.Site.DesignMode)
                this.CreateChildControls();

            base.Render(output);

            // The validator renders after the widget's own tag, not as a child inside it.
            if (CaptchaEnabled)
                FieldValidator.RenderControl(output);
        }

        /// <summary>
        /// Returns false without any network call when the token or ReCaptchaPrivateKey is missing.
        /// Otherwise it makes a synchronous GET to api/siteverify with both values in the query
        /// string.
        /// </summary>
        public bool Validate()
        {
            var validateResponse = Page.Request.Form[ValidateResponseField];
            var key = ConfigurationManager.AppSettings["ReCaptchaPrivateKey"];
            if (string.IsNullOrEmpty(validateResponse) || string.IsNullOrEmpty(key))
                return false;

            System.Net.WebClient client = new System.Net.WebClient();
            
            string r = client.DownloadString(ReCaptchaUrl + "api/siteverify?secret=" + key + "&response=" + validateResponse);
            var serializer = new JavaScriptSerializer();

            var jsonResult = serializer.Deserialize<GoogleVerificationResponseOutput>(r);

            // A failed download or an unparsable reply throws, instead of returning false.
            return jsonResult.success;
        }
    }
}
