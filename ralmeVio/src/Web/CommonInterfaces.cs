/*
 * Small contracts for a page title, a rights check on an object, a section id, HTML content and a
 * form title.
 */
namespace ralmeVio.Web
{
	public interface ITitlePage
	{
    string PageTitle
    {
      get;
      set;
    }
	}

  public interface IAgentRights
  {
    void CheckRights(object obj);
  }

  public interface ISection
  {
    int SectionId
    {
      get;
      set;
    }
  }

  public interface IHTMLContent
  {
    string Content
    {
      get;
      set;
    }
  }

  public interface IFormTitles
  {
    string FormTitle
    {
      get;
      set;
    }
  }
}
