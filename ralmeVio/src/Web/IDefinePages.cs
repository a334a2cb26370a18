/*
 * Contract exposing the page types for details, search-results and search pages.
 */
using ralmeVio.CMS;
using System.Web;

namespace ralmeVio.Web
{
	public interface IDefinePages
	{
		PageType DetailsPageType
		{
			get;
		}
    PageType SearchResultsPageType
		{
			get;
		}
    PageType SearchPageType 
    {
      get;
    }
	}
}
