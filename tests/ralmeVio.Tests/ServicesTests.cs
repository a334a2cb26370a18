using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using ralmeVio.Web;
using Xunit;

namespace ralmeVio.Tests
{
    /// <summary>
    /// Starts the outside-services stand-in (stubs/services/server.py) on the port of the tests' App.config addresses,
    /// with its store in a temporary folder, and stops it after the tests.
    /// </summary>
    public sealed class ServicesStandIn : IDisposable
    {
        readonly string run = Path.Combine(Path.GetTempPath(), "services-" + Guid.NewGuid().ToString("N"));
        readonly Process process;

        public ServicesStandIn()
        {
            var start = new ProcessStartInfo("python3", "\"" + Path.Combine(TestStore.RepoRoot, "stubs", "services", "server.py") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["SERVICES_PORT"] = new Uri(ConfigurationManager.AppSettings["ShareThisUrl"]).Port.ToString();
            start.EnvironmentVariables["SERVICES_RUN"] = run;
            process = Process.Start(start);
            process.ErrorDataReceived += (sender, e) => { };
            process.BeginErrorReadLine();
            for (int i = 0; i < 100 && !File.Exists(PidFile); i++)
                Thread.Sleep(100);
            if (!File.Exists(PidFile))
                throw new InvalidOperationException("The stand-in did not start.");
        }

        string PidFile => Path.Combine(run, "services.pid");

        public void Dispose()
        {
            // The pid file names the server itself, which a launcher (a version shim) may not be.
            if (File.Exists(PidFile))
                Process.GetProcessById(int.Parse(File.ReadAllText(PidFile).Trim())).Kill();
            if (!process.HasExited)
                process.Kill();
            Directory.Delete(run, true);
        }
    }

    public class ServicesTests : IClassFixture<ServicesStandIn>
    {
        [Fact]
        public void ShareLinkSharesThePageOnTheNamedService()
        {
            var share = new ShareThisService { name = "facebook" };
            using (var client = new WebClient())
            {
                var answer = client.DownloadString(share.ShareUrl + Uri.EscapeDataString("http://127.0.0.1/property/1"));
                Assert.Contains("http://127.0.0.1/property/1</a> on facebook", answer);
            }
        }

        [Fact]
        public void GoogleSignInCodeGivesTokenAndProfileOnce()
        {
            // As MyAccountPageBase does: the dialog's code is posted for a GoogleToken, whose token reads the GoogleInfo.
            var signIn = ConfigurationManager.AppSettings["GoogleSignInUrl"];
            var dialog = (HttpWebRequest)WebRequest.Create(signIn + "o/oauth2/auth?redirect_uri=http://127.0.0.1/myaccount&client_id=app");
            dialog.AllowAutoRedirect = false;
            string code;
            using (var response = dialog.GetResponse())
                code = response.Headers["Location"].Split('=')[1];
            var form = "grant_type=authorization_code&code=" + code + "&client_id=app&client_secret=secret&redirect_uri=http://127.0.0.1/myaccount";
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                var token = JsonConvert.DeserializeObject<GoogleToken>(client.UploadString(signIn + "oauth2/token", form));
                var info = JsonConvert.DeserializeObject<GoogleInfo>(client.DownloadString(signIn + "oauth2/v1/userinfo?access_token=" + token.AccessToken));
                Assert.Equal("pat.buyer@example.com", info.Email);
                Assert.Equal("Pat Buyer", info.FirstName);
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                var refused = Assert.Throws<WebException>(() => client.UploadString(signIn + "oauth2/token", form));
                Assert.Equal(HttpStatusCode.BadRequest, ((HttpWebResponse)refused.Response).StatusCode);
            }
        }
    }
}
