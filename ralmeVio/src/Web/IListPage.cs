/*
 * List page contract: its list templates and a DetailsPageTargetBlank string.
 */
using System.Collections.Generic;

namespace ralmeVio.Web
{
	public interface IListPage
	{
		List<PageListTemplate> Templates
		{
			get;
			set;
		}
		string DetailsPageTargetBlank
		{
			get;
			set;
		}
	}
}
