/*
 * Carries one settable tour URL string and has no logic of its own.
 */
namespace ralmeVio.Web
{
    public class TourUrlModel
    {
        public string TourUrl { get; set; }
    }
}
