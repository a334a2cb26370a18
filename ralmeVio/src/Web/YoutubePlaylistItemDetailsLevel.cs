/*
 * Two lowercase detail levels for playlist items: contentDetails and snippet.
 */
namespace ralmeVio.Web
{
    public enum YoutubePlaylistItemDetailsLevel
    {
        contentDetails, snippet
    }
}
