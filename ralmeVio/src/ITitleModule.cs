/*
 * Contract for a module with a readable and writable Title string.
 */
namespace ralmeVio
{
  namespace Web
  {
    public interface ITitleModule
    {
      string Title
      {
        get;
        set;
      }
    }
  }
}
