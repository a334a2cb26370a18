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
    /// Gives each test a fresh copy of the shipped seed store (002_ralmeVio/web/App_Data/seed) in the folder the
    /// tests' App.config names, and new sessions.
    /// </summary>
    public static class TestStore
    {
        /// <summary>
        /// Under Mono, System.Web's first use swaps the configuration system for its own, which in the tests'
        /// application domain no longer reads the tests' App.config; this keeps the original one in place.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void KeepTheTestsConfiguration()
        {
            // Mono's web configuration keeps a cache of sections by path; when its evictions reach the limit, Mono
            // unloads the application's domain, which can crash the test host: the tests ask for many paths.
            Environment.SetEnvironmentVariable("MONO_ASPNET_WEBCONFIG_CACHESIZE", "100000");
            Environment.SetEnvironmentVariable("MONO_MANAGED_WATCHER", "disabled");
            var field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            var configuration = field?.GetValue(null);
            var path = System.Web.HttpRuntime.AppDomainAppVirtualPath;
            if (configuration != null)
                field.SetValue(null, configuration);
        }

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
            CloseSessions();
            string store = DataContextBase.StoreFolder;
            if (Directory.Exists(store))
                Directory.Delete(store, true);
            Copy(Path.Combine(RepoRoot, "002_ralmeVio", "web", "App_Data", "seed"), store);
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
