/*
 * Contract exposing a list template's read-only template type.
 */
using ralmeVio.CMS;

namespace ralmeVio.Web
{
	public interface IListTemplate
	{
		ListTemplateType TemplateType
		{
			get;
		}
	}
}
