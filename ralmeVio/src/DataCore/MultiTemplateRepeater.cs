/*
 * GetData decides, while binding, which rows are shown and which template each takes, and stores
 * the total and the per-row choices in view state. InitializeItem reads those choices back, so
 * rows rebuilt from view state on a postback get the same templates without the data. Render then
 * writes the pager below the rows as postback links, which come back through RaisePostBackEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.Components;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// A repeater with a pager and a template per row: each row takes the first of CustomItemTemplates whose
    /// Expression it matches, else the repeater's own ItemTemplate. Bound to a CustomDataSource it shows the page
    /// given and pages over its TotalItems; bound to a longer list it shows the CurrentPageIndex page of it. A click
    /// in the pager sets CurrentPageIndex and raises PageIndexChanged, whose handler binds again.
    /// </summary>
    public class MultiTemplateRepeater : Repeater, IPostBackEventHandler
    {
        readonly List<CustomItemTemplate> customItemTemplates = new List<CustomItemTemplate>();
        readonly PagingRepeaterPagerStyle pagerStyle = new PagingRepeaterPagerStyle();

        public event PagingRepeaterPageChangedEventHandler PageIndexChanged;

        public List<CustomItemTemplate> CustomItemTemplates
        {
            get { return customItemTemplates; }
        }

        public PagingRepeaterPagerStyle PagerStyle
        {
            get { return pagerStyle; }
        }

        /// <summary>
        /// Paging settings live in view state so they survive postbacks; the defaults are 10 rows,
        /// page 0 and paging on.
        /// </summary>
        public int PageSize
        {
            get { return (int?)ViewState["PageSize"] ?? 10; }
            set { ViewState["PageSize"] = value; }
        }

        public int CurrentPageIndex
        {
            get { return (int?)ViewState["CurrentPageIndex"] ?? 0; }
            set { ViewState["CurrentPageIndex"] = value; }
        }

        public bool AllowPaging
        {
            get { return (bool?)ViewState["AllowPaging"] ?? true; }
            set { ViewState["AllowPaging"] = value; }
        }

        int TotalItems
        {
            get { return (int?)ViewState["TotalItems"] ?? 0; }
            set { ViewState["TotalItems"] = value; }
        }

        /// <summary>
        /// The custom template of each row shown (-1 for the repeater's own), kept for the postback.
        /// </summary>
        int[] RowTemplates
        {
            get { return (int[])ViewState["RowTemplates"] ?? new int[0]; }
            set { ViewState["RowTemplates"] = value; }
        }

        protected override IEnumerable GetData()
        {
            var data = base.GetData();
            var rows = data == null ? new List<object>() : data.Cast<object>().ToList();
            var custom = DataSource as CustomDataSource;
            // A CustomDataSource already holds one page, so the pager counts its own total rather
            // than the rows it carries.
            TotalItems = custom != null ? custom.TotalItems : rows.Count;
            // Only a list longer than a page is sliced, so a CustomDataSource's page passes whole.
            // With 45 rows, PageSize 10 and CurrentPageIndex 2, rows 21 to 30 remain.
            if (AllowPaging && PageSize > 0 && rows.Count > PageSize)
                rows = rows.Skip(CurrentPageIndex * PageSize).Take(PageSize).ToList();
            // FindIndex gives -1 when no template's criteria match, and null rows always get -1.
            RowTemplates = rows.Select(r => customItemTemplates.FindIndex(t => r != null && QueryExtensions.Evaluate(t.Expression, r, r.GetType()))).ToArray();
            return rows;
        }

        protected override void InitializeItem(RepeaterItem item)
        {
            int[] rowTemplates = RowTemplates;
            bool row = item.ItemType == ListItemType.Item || item.ItemType == ListItemType.AlternatingItem;
            // Headers, footers, separators and items beyond the stored choices fall back to the
            // repeater's own templates.
            int chosen = row && item.ItemIndex < rowTemplates.Length ? rowTemplates[item.ItemIndex] : -1;
            if (chosen >= 0 && chosen < customItemTemplates.Count)
            {
                var custom = customItemTemplates[chosen];
                // An alternating row uses the custom AlternatingItemTemplate when it is set, else
                // the custom ItemTemplate; a custom template with neither falls through to the
                // base.
                var template = item.ItemType == ListItemType.AlternatingItem && custom.AlternatingItemTemplate != null ? custom.AlternatingItemTemplate : custom.ItemTemplate;
                if (template != null)
                {
                    template.InstantiateIn(item);
                    return;
                }
            }
            base.InitializeItem(item);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            // Ceiling division: 45 items at 10 per page give 5 pages. A PageSize of 0 or less
            // counts as one page, which shows no pager.
            int pages = PageSize > 0 ? (TotalItems + PageSize - 1) / PageSize : 1;
            if (!AllowPaging || pages <= 1 || Page == null)
                return;
            // RaisePostBackEvent stores any whole number it parses, so the index is held within
            // the pages here.
            int current = Math.Max(0, Math.Min(CurrentPageIndex, pages - 1));
            var s = pagerStyle;
            // With current 1, PageSize 10 and 45 items this reads "Showing results 11 - 20 of 45";
            // on the last page the upper number stops at the total.
            writer.Write("<div class=\"pager\"><span class=\"showing\">{0} {1} - {2} {3} {4} {5}</span> ", s.ShowingResultsShowingResultsText,
                current * PageSize + 1, Math.Min(TotalItems, (current + 1) * PageSize), s.ShowingResultsOfText, TotalItems, s.ShowingResultsEndText);
            if (current > 0)
            {
                PagerLink(writer, 0, s.PageNavigationFirstText);
                PagerLink(writer, current - 1, s.PageNavigationPrevPageText);
            }
            // A window of up to ten page numbers, four before the current and five after. On page
            // 8 of 20 (index 7) it lists 4 to 13, with an ellipsis on each side.
            int first = Math.Max(0, current - 4), last = Math.Min(pages - 1, current + 5);
            if (first > 0)
                writer.Write("<span>{0}</span> ", s.PageNavigationIntermediarItemsText);
            for (int i = first; i <= last; i++)
            {
                if (i == current)
                    writer.Write("<span class=\"current\">{0}</span> ", i + 1);
                else
                    PagerLink(writer, i, (i + 1).ToString());
            }
            if (last < pages - 1)
                writer.Write("<span>{0}</span> ", s.PageNavigationIntermediarItemsText);
            if (current < pages - 1)
            {
                PagerLink(writer, current + 1, s.PageNavigationNextPageText);
                PagerLink(writer, pages - 1, s.PageNavigationLastText);
            }
            writer.Write("<span class=\"pagesize\">{0} {1} {2}</span></div>", s.PageSizeShowingText, PageSize, s.PageSizeResultsPerPageText);
        }

        void PagerLink(HtmlTextWriter writer, int pageIndex, string text)
        {
            // The argument is the page index as text, which RaisePostBackEvent parses back.
            writer.Write("<a href=\"{0}\">{1}</a> ", Page.ClientScript.GetPostBackClientHyperlink(this, pageIndex.ToString()), text);
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            int pageIndex;
            // Arguments that are not whole numbers are ignored. The event fires only after
            // CurrentPageIndex holds the new page, so the handler can bind straight away.
            if (!int.TryParse(eventArgument, out pageIndex))
                return;
            CurrentPageIndex = pageIndex;
            if (PageIndexChanged != null)
                PageIndexChanged(this, new PagingRepeaterPageChangedEventArgs());
        }
    }
}
