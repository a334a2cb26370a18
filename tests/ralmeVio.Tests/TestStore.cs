using System;
using System.Configuration;
using System.IO;
using System.Xml.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;
using ralmeVio.eResourceManager.DataContext;
using ralmeVio.Files.DataContext;
using ralmeVio.Log.Data.DataContext;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ralmeVio.Tests
{
    /// <summary>
    /// Gives each test a fresh copy of the shipped seed store (002_ralmeVio/web/App_Data/seed) in the folder the
    /// tests' App.config names, and new sessions.
    /// </summary>
    public static class TestStore
    {
        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "002_ralmeVio")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        public static void Reset()
        {
            ApplySettings();
            CloseSessions();
            string store = DataContextBase.StoreFolder;
            if (Directory.Exists(store))
                Directory.Delete(store, true);
            Copy(Path.Combine(RepoRoot, "002_ralmeVio", "web", "App_Data", "seed"), store);
        }

        /// <summary>
        /// Puts the tests' App.config settings back into ConfigurationManager.AppSettings: under Mono, the first
        /// HttpContext made in the tests' AppDomain swaps in the machine's web configuration, which has none of them.
        /// </summary>
        public static void ApplySettings()
        {
            var file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            foreach (var add in XDocument.Load(file).Root.Element("appSettings").Elements("add"))
                if (ConfigurationManager.AppSettings[(string)add.Attribute("key")] != (string)add.Attribute("value"))
                    ConfigurationManager.AppSettings[(string)add.Attribute("key")] = (string)add.Attribute("value");
        }

        public static void CloseSessions()
        {
            SessionManager<calviNoDataContext>.Instance.CloseSession();
            SessionManager<DataCMSDataContext>.Instance.CloseSession();
            SessionManager<FilesDataContext>.Instance.CloseSession();
            SessionManager<ResourceManagerDataContext>.Instance.CloseSession();
            SessionManager<LogDataContext>.Instance.CloseSession();
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            if (!Directory.Exists(from))
                return;
            foreach (var file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var dir in Directory.GetDirectories(from))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }
}
