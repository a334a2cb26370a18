/*
 * Plain text settings with English defaults; MultiTemplateRepeater writes each into its pager
 * markup as it stands.
 */
namespace ralmeVio.DataCore
{
    /// <summary>
    /// The texts of a MultiTemplateRepeater's pager: "Showing results 11 - 20 of 45", "First Prev 1 2 ... Next
    /// Last", "Showing 10 results per page".
    /// </summary>
    public class PagingRepeaterPagerStyle
    {
        public PagingRepeaterPagerStyle()
        {
            ShowingResultsShowingResultsText = "Showing results";
            ShowingResultsOfText = "of";
            ShowingResultsEndText = "";
            PageNavigationFirstText = "First";
            PageNavigationPrevPageText = "Prev";
            PageNavigationIntermediarItemsText = "...";
            PageNavigationNextPageText = "Next";
            PageNavigationLastText = "Last";
            PageSizeShowingText = "Showing";
            PageSizeResultsPerPageText = "results per page";
        }

        /// <summary>
        /// Comes first in the summary line, followed by the first and last row numbers,
        /// ShowingResultsOfText, the total and ShowingResultsEndText.
        /// </summary>
        public string ShowingResultsShowingResultsText { get; set; }

        public string ShowingResultsOfText { get; set; }

        public string ShowingResultsEndText { get; set; }

        public string PageNavigationFirstText { get; set; }

        public string PageNavigationPrevPageText { get; set; }

        /// <summary>
        /// Written where page numbers are skipped before or after the window of numbers shown.
        /// </summary>
        public string PageNavigationIntermediarItemsText { get; set; }

        public string PageNavigationNextPageText { get; set; }

        public string PageNavigationLastText { get; set; }

        public string PageSizeShowingText { get; set; }

        public string PageSizeResultsPerPageText { get; set; }
    }
}
