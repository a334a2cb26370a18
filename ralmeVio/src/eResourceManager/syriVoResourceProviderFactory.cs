using System.Web.Compilation;

namespace ralmeVio.eResourceManager
{
    /// <summary>
    /// Gives ASP.NET (globalization resourceProviderFactoryType) and syriVoResourceManager the resource sets stored
    /// as StringResource rows: a global set is a ResourceType, a page's local set the page's virtual path.
    /// </summary>
    public class syriVoResourceProviderFactory : ResourceProviderFactory
    {
        public override IResourceProvider CreateGlobalResourceProvider(string classKey)
        {
            return new ResourceProvider(classKey);
        }

        public override IResourceProvider CreateLocalResourceProvider(string virtualPath)
        {
            return new ResourceProvider(virtualPath);
        }
    }
}
