/*
 * An empty static class that declares no members and holds no state.
 */
namespace ralmeVio.Web
{
    public static class Maps
    {
    }
}
