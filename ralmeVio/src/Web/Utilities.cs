/*
 * Web helpers for forms and mail. DefaultButton wires a text box's keydown to the client script
 * fnTrapKD with a button's client id. The SendEmail overloads chain down to the seven-argument
 * one; the two shortest first merge the site's GlobalEmailBcc setting with the app-wide one. That
 * method picks From and Sender addresses and routes recipients according to the RunningOnline
 * setting. It then normalises line breaks, attaches files and sends through an SmtpClient using
 * the application's mail configuration. EmailMainHtml downloads an email template page and fills
 * its placeholders, while IsValidEmail and the private duplicate check filter malformed and
 * repeated addresses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Xsl;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;
using System.Text.RegularExpressions;
using System.IO;

namespace ralmeVio.Web
{
    /// <summary>
    /// Summary description for DefaultButton
    /// </summary>
    public class DefaultButton
    {
        /// <summary>
        /// The private constructor prevents instances; SetDefault is static.
        /// </summary>
        private DefaultButton()
        {
        }

        /// <summary>
        /// Produces, for example, onkeydown="fnTrapKD('ctl00_btnGo', event)". The page must define
        /// fnTrapKD on the client.
        /// </summary>
        public static void SetDefault(System.Web.UI.Page thisPage, TextBox textControl, WebControl defaultButton)
        {
            textControl.Attributes.Add("onkeydown",
                "fnTrapKD('" + defaultButton.ClientID + "', event)");
        }

    }

    public class EmailUtilities
    {
        /// <summary>
        /// Last-resort From address, used only when neither the given From nor the site's
        /// configured addresses pass IsValidEmail.
        /// </summary>
        private const string DEFAULT_EMAIL_FROM = "notifications@mailer.example";

        public static void SendEmail(string From, string To, string Subject, string Body)
        {
            string siteBcc =
                Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("GlobalEmailBcc");

            siteBcc = string.IsNullOrEmpty(siteBcc) ? 
                System.Configuration.ConfigurationManager.AppSettings["GlobalEmailBcc"]
                : string.Format("{0},{1}", siteBcc, System.Configuration.ConfigurationManager.AppSettings["GlobalEmailBcc"]);

            SendEmail(From, To, null, siteBcc, Subject, Body);
        }

        /// <summary>
        /// Same Bcc merge as the four-argument overload, but keeps the caller's Cc.
        /// </summary>
        public static void SendEmail(string From, string To, string Cc, string Subject, string Body)
        {
            string siteBcc =
                Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("GlobalEmailBcc");

            siteBcc = string.IsNullOrEmpty(siteBcc) ?
                System.Configuration.ConfigurationManager.AppSettings["GlobalEmailBcc"]
                : string.Format("{0},{1}", siteBcc, System.Configuration.ConfigurationManager.AppSettings["GlobalEmailBcc"]);

            SendEmail(From, To, Cc, siteBcc, Subject, Body);
        }

        public static void SendEmail(string From, string To, string Cc, string Bcc, string Subject, string Body)
        {
            // Passes no attachments and keeps the default HTML body.
            SendEmail(From, To, Cc, Bcc, Subject, Body, null);
        }

        #region Send Email

        public static void SendEmail(string From, string To, string Cc, string Bcc, string Subject, string Body, List<AttachedFile> AttachedFiles, bool isBodyHtml = true)
        {
            MailMessage msg = new MailMessage();
            msg.IsBodyHtml = isBodyHtml;

            // An invalid or missing From falls back in order to the site's SendEmailTo setting,
            // then the site's WebMasterEmail, then DEFAULT_EMAIL_FROM. No Reply-To is set in these
            // cases.
            if (!IsValidEmail(From))
            {
                if (IsValidEmail(Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("SendEmailTo")))
                {
                    msg.From = new MailAddress(Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("SendEmailTo"));
                }
                else if (IsValidEmail(RewriteUrlHelper.CurrentSite.WebMasterEmail))
                {
                    msg.From = new MailAddress(RewriteUrlHelper.CurrentSite.WebMasterEmail);
                }
                else msg.From = new MailAddress(DEFAULT_EMAIL_FROM);
            }
            else
            {
                msg.From = new MailAddress(System.Configuration.ConfigurationManager.AppSettings["MailSender"], From + " via " + System.Configuration.ConfigurationManager.AppSettings["MailSenderName"]);
                msg.ReplyToList.Add(new MailAddress(From));
            }

            // The Sender header is always the MailSender setting, whichever From branch ran.
            msg.Sender = new MailAddress(System.Configuration.ConfigurationManager.AppSettings["MailSender"], System.Configuration.ConfigurationManager.AppSettings["MailSenderName"]);



            // The raw From is always appended, even when it was invalid and replaced. For example,
            // Subject "Enquiry" with an empty From becomes "Enquiry from ".
            msg.Subject = Subject + " from " + From;

            //Support for multiple destination emails.
            if (System.Configuration.ConfigurationManager.AppSettings["RunningOnline"] == "1")
            {

                if (!string.IsNullOrEmpty(To)) {
                    string[] toMails = To.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string toMail in toMails)
                    {
                        string strippedEmailAddress = toMail.Trim();
                        if (IsValidEmail(strippedEmailAddress))
                            AddEmailAddress(msg.To, new MailAddress(strippedEmailAddress), msg);
                    }
                }
                
                if (!string.IsNullOrEmpty(Cc))
                {
                    string[] ccMails = Cc.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string ccMail in ccMails)
                    {
                        string strippedEmailAddress = ccMail.Trim();
                        if (IsValidEmail(strippedEmailAddress))
                            AddEmailAddress(msg.CC, new MailAddress(strippedEmailAddress), msg);
                    }
                }
                
                if (!string.IsNullOrEmpty(Bcc))
                {
                    string[] bccMails = Bcc.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string bccMail in bccMails)
                    {
                        string strippedEmailAddress = bccMail.Trim();
                        // Bcc entries are added directly, without the To/CC duplicate check.
                        if (IsValidEmail(strippedEmailAddress))
                            msg.Bcc.Add(new MailAddress(strippedEmailAddress));
                    }
                }

            }
            else //for dev sites
            {
                AddEmailAddress(msg.To, new MailAddress(System.Configuration.ConfigurationManager.AppSettings["GlobalEmailBcc"]), msg);
                //Show the intended recipients
                Body += !string.IsNullOrEmpty(To) ? "<br/>Mailto: " + To + ";" : string.Empty;
                Body += !string.IsNullOrEmpty(Cc) ? "<br/>MailCC: " + Cc + ";" : string.Empty;
                Body += !string.IsNullOrEmpty(Bcc) ? "<br/>MailBCC: " + Bcc + ";" : string.Empty;
            }

            // Both <br> and <br /> are first made <br/>, so the last Replace finds all three
            // forms. For example, "a<br>b" becomes "a<br/>" + newline + "b".
            Body = Body.Replace("<br>", "<br/>").Replace("<br />", "<br/>").Replace("<br/>", "<br/>" + Environment.NewLine);

            msg.Body = Body;

            if (AttachedFiles != null)
            {
                foreach (var file in AttachedFiles)
                {
                    // Each file's bytes are wrapped in a MemoryStream. Disposing the message in
                    // the finally block also disposes its attachments.
                    Stream stream = new MemoryStream(file.BinaryContent);
                    System.Net.Mail.Attachment attch = new System.Net.Mail.Attachment(stream, file.FileName, file.ContentType);
                    msg.Attachments.Add(attch);
                }
            }

            try
            {
                // Sends only when the From address is not empty; a successful send is passed to
                // ObjectDumper.MonitorEmail.
                if (!string.IsNullOrEmpty(msg.From.Address))
                {
                    SmtpClient smt = new SmtpClient();
                    smt.Send(msg);
                    ObjectDumper.MonitorEmail("Email Sent", msg);
                    smt = null;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and rethrown to the caller; the finally block disposes the
                // message either way.
                ObjectDumper.Error(ex);
                throw ex;
            }
            finally
            {
                msg.Dispose();
                msg = null;
            }
        }


        /// <summary>
        /// Passes a null baseUrl down the chain.
        /// </summary>
        public static string EmailMainHtml()
        {
            return EmailMainHtml(null, null, null);
        }

        public static string EmailMainHtml(string message)
        {
            return EmailMainHtml(null, message, null);
        }

        public static string EmailMainHtml(string message, string repeaterContent)
        {
            return EmailMainHtml(null, message, repeaterContent);
        }

        public static string EmailMainHtml(string baseUrl, string message, string repeaterContent)
        {
            return EmailMainHtml(baseUrl, message, repeaterContent, RewriteUrlHelper.SiteID);
        }

        /// <summary>
        /// Downloads baseUrl + "/" + the site's email template path, or baseUrl alone when
        /// providedFullAddress is true. The result is decoded as UTF-8, and the MESSAGE and
        /// REPEATERCONTENT comment markers are replaced.
        /// </summary>
        public static string EmailMainHtml(string baseUrl, string message, string repeaterContent, int siteId, bool providedFullAddress = false)
        {
            #region Just added to load the email html
            // A null or empty baseUrl returns string.Empty before any download.
            if (string.IsNullOrEmpty(baseUrl))
            {
                return string.Empty;
            }


            WebClient c = new WebClient();
            //Using a user agent to download the main email.
            c.Headers.Add("User-Agent", "SampleVendor-EmailMainHtml");
                string validUrl = baseUrl.Trim();

                if (!providedFullAddress) validUrl = baseUrl.Trim() + "/" + RewriteUrlHelper.EmailTemplate(siteId);
                // DownloadData blocks until the page is fetched; a failed request throws to the
                // caller, since nothing here catches it.
                byte[] bResult = c.DownloadData(validUrl);

                // The bytes are decoded as UTF-8.
                string strResult = System.Text.Encoding.UTF8.GetString(bResult);
                // We may be provided the new templated html
                if (!string.IsNullOrEmpty(message))
                {
                    // Replaces every <!--MESSAGE--> marker; a null or empty message leaves the
                    // markers in place.
                    strResult = strResult.Replace("<!--MESSAGE-->", message);
                }

                // We may be provided the new templated html
                if (!string.IsNullOrEmpty(repeaterContent))
                {
                    // The repeater content is prefixed with <br/> so it starts on a new line.
                    strResult = strResult.Replace("<!--REPEATERCONTENT-->", "<br/>" + repeaterContent);
                }

                // An empty download yields string.Empty.
                if (!string.IsNullOrEmpty(strResult))
                {
                    return strResult;
                }
                else
                {
                    return string.Empty;
                }
            #endregion
        }


        public static bool IsValidEmail(string emailAddress)
        {
            if (string.IsNullOrEmpty(emailAddress)) return false;
            // pattern to match e-mail address
            String patternStrict = @"^(([^<>()[\]\\.,;:\s@\""]+"
                + @"(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@"
                + @"((\[[0-9]{1,3}" + @"\.[0-9]{1,3}\.[0-9]{1,3}"
                + @"\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+"
                + @"[a-zA-Z]{2,}))$";
            Regex reStrict = new Regex(patternStrict);

            // perform match
            return reStrict.IsMatch(emailAddress);
        }

        private class CompareEmails : IEqualityComparer<MailAddress>
        {
            public bool Equals(MailAddress x, MailAddress y)
            {
                if (x == null && y == null) return true;
                else if (x == null || y == null) return false;
                else return x.Address == y.Address;
            }

            public int GetHashCode(MailAddress obj)
            {
                return obj.GetHashCode();
            }
        }
        /// <summary>
        /// Skips an address already in the message's To or CC. Since To is filled before Cc, an
        /// address listed in both keeps only its To entry.
        /// </summary>
        private static void AddEmailAddress(MailAddressCollection addTo, MailAddress emailToAdd, MailMessage verifyOver)
        {
            if (verifyOver.To.Contains(emailToAdd, new CompareEmails()))
                return;

            if (verifyOver.CC.Contains(emailToAdd, new CompareEmails()))
                return;

            addTo.Add(emailToAdd);
        }
        #endregion

    }
}
