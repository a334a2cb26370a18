using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;
using ralmeVio.eResourceManager.DataContext;
using ralmeVio.Files.DataContext;
using ralmeVio.Log.Data.DataContext;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace ralmeVio.Tests
{
    /// <summary>
    /// Gives each test a fresh copy of the shipped seed store (ralmeVio/web/App_Data/seed) in the folder the
    /// tests' App.config names, and new sessions.
    /// </summary>
    public static class TestStore
    {
        /// <summary>
        /// The tests run in the test host's own application domain (xunit.runner.json): a domain of their own, unloaded
        /// at the end, crashes Mono's garbage collector once the page host's domain has run beside it. This gives that
        /// domain the tests' folder as its base and their App.config as its configuration, and keeps that configuration
        /// when System.Web's first use swaps Mono's configuration system for its own (which would not read it). The page
        /// host's application domain (CmsTests) keeps its own.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void UseTheTestsFolderAndConfiguration()
        {
            if (AppDomain.CurrentDomain.GetData(".appPath") != null)
                return;
            string assembly = typeof(TestStore).Assembly.Location;
            var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain, null);
            setup.ApplicationBase = Path.GetDirectoryName(assembly) + Path.DirectorySeparatorChar;
            setup.ConfigurationFile = assembly + ".config";
            var field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            var configuration = Activator.CreateInstance(typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true);
            field.SetValue(null, configuration);
            // Mono's web configuration keeps a cache of sections by path; when its evictions reach the limit, Mono
            // unloads the application's domain: the tests ask for many paths.
            Environment.SetEnvironmentVariable("MONO_ASPNET_WEBCONFIG_CACHESIZE", "100000");
            var path = System.Web.HttpRuntime.AppDomainAppVirtualPath;
            field.SetValue(null, configuration);
        }

        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "ralmeVio")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        public static void Reset()
        {
            CloseSessions();
            string store = DataContextBase.StoreFolder;
            if (Directory.Exists(store))
                Directory.Delete(store, true);
            Copy(Path.Combine(RepoRoot, "ralmeVio", "web", "App_Data", "seed"), store);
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
