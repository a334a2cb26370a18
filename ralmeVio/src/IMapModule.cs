/*
 * Contract for a module that exposes a read-only MapKey string.
 */
namespace ralmeVio
{
  namespace Web
  {
    public interface IMapModule
    {
      string MapKey
      {
        get;
      }
    }
  }
}
