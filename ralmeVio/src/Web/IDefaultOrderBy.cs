/*
 * Contract with a readable, writable DefaultOrderBy string.
 */
namespace ralmeVio.Web
{
	public interface IDefaultOrderBy
	{
		string DefaultOrderBy { get; set; }
	}
}
