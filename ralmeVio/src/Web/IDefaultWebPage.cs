/*
 * Page contract: a gettable and settable title, write-only meta description and keywords, plus
 * SetTitle and SetPreferredPageCommunicator.
 */
namespace ralmeVio.Web
{
	public interface IDefaultWebPage
	{
		string PageTitle
		{
			get;
			set;
		}
		string MetaDescription
		{
			set;
		}
		string MetaKeywords
		{
			set;
		}

		void SetTitle(string title);
		void SetPreferredPageCommunicator(string rel);
	}
}
