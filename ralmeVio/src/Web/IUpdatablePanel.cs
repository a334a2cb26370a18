/*
 * Contract for a panel that sets its my-account master page values.
 */
namespace ralmeVio.Web
{
  public interface IUpdatablePanel
  {
    void SetMyAccountMasterPageValues();
  }
}
