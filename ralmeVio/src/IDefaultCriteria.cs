/*
 * Contract for a component with three readable and writable strings: DefaultCriteria,
 * WebsiteListings and FeaturedListings.
 */
namespace ralmeVio
{
    namespace Web
    {
        public interface IDefaultCriteria
        {
            string DefaultCriteria
            {
              get;
              set;
            }
            string WebsiteListings
            {
              get;
              set;
            }
            string FeaturedListings
            {
              get;
              set;
            }
        }
    }
}
