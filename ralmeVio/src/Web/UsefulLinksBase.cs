/*
 * Module base that binds a two-level repeater of link categories and their items for the current
 * site. On every load it gathers the categories found for a configured category id, or falls back
 * to that category alone, and binds them to rptCategories. Each bound category row then filters
 * its items by site, an optional criteria string and an ordering, and binds them to a nested
 * MultiTemplateRepeater. Rows with nothing to show are hidden. Settings are string properties kept
 * in ViewState, with defaults for ordering and image size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Data;
using ralmeVio.Components;
using System.Collections;
using System.Data.Linq;
using System.Web.UI.WebControls;
using System.Web.Security;

namespace ralmeVio.Web
{
    /// <summary>
    /// Summary description for UsefulLinks
    /// </summary>
    public class UsefulLinksBase : syriVoModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            BindData();
        }

        private void BindData()
        {
            List<Category> categoryList = new List<Category>();
            int categoryID = 0;
            // A null or non-numeric setting leaves categoryID at 0.
            int.TryParse(this.UsefulLinksCategoriesDefaultCriteria, out categoryID);
            // The full range (start 0, count int.MaxValue) is requested; only each result's Id is
            // used, and each category is reloaded by id below.
            var categoryDataSource = Category.GetCategories(RewriteUrlHelper.SiteID, categoryID, string.Empty, 0, int.MaxValue).DataSource;
            if (categoryDataSource != null)
            {
                foreach (var item in categoryDataSource.AsIEnumerable())
                {
                    categoryList.Add(Category.GetCategoriesByID(item.Id));
                }
            }
            // Fallback: with setting "12" and no categories returned, category 12 itself is shown,
            // if it exists.
            if (categoryList.Count() == 0)
            {
                Category c = Category.GetCategoriesByID(categoryID);
                if (c != null)
                    categoryList.Add(c);
            }
            // Without a control named rptCategories nothing is bound, and no row handler runs.
            var rptCategories= (Repeater)this.FindControl("rptCategories");
            if (rptCategories != null)
            {
                rptCategories.DataSource = categoryList;
                rptCategories.DataBind();
            }
        }
        /// <summary>
        /// The data item must be an EntitySet&lt;ItemDocument&gt;, or the cast throws; documents
        /// come back by ascending Weight.
        /// </summary>
        protected IEnumerable ItemFiles(Object dataSource)
        {
           var files = (EntitySet<ItemDocument>)dataSource;
           return files.OrderBy(f=>f.Weight);
        }
        protected void rptCategories_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType.Equals(ListItemType.Item) || e.Item.ItemType.Equals(ListItemType.AlternatingItem))
            {
                // Items are restricted to the current site, then filtered by the criteria string,
                // then ordered by OrderBy.
                List<Item> itemList = ((Category)e.Item.DataItem).Items.Where(i => i.SiteID.Equals(RewriteUrlHelper.SiteID)).AsQueryable().AddCriteriaTree(this.UsefulLinksItemsDefaultCriteria, true).AddOrder(this.OrderBy).ToList();

                // When featured links are set, the list is rebuilt without the criteria filter,
                // keeping only items whose CategoryID equals the parsed id (0 if unparsable).
                if (!string.IsNullOrEmpty(this.CategoryFeaturedLinks))
                {
                    int categoryFeaturedLinksId = 0;
                    int.TryParse(this.CategoryFeaturedLinks, out categoryFeaturedLinksId);
                    itemList = ((Category)e.Item.DataItem).Items.Where(i => i.SiteID.Equals(RewriteUrlHelper.SiteID) && i.CategoryID==categoryFeaturedLinksId).AsQueryable().AddOrder(this.OrderBy).ToList();
                }
                var rptItems = (e.Item.FindControl("rptItems") as MultiTemplateRepeater);
                if (null != rptItems)
                {
                    rptItems.DataSource = new CustomDataSource(itemList, itemList.Count);
                    rptItems.DataBind();
                }

                // An empty row is still shown if any child category has items; those child counts
                // ignore the site filter.
                if (itemList.Count == 0)
                {
                    if (!((Category)e.Item.DataItem).Childs.Any(c => c.Items.Count > 0))
                        e.Item.Visible = false;

                }
            }
        }

        protected void rptChildCategories_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType.Equals(ListItemType.Item) || e.Item.ItemType.Equals(ListItemType.AlternatingItem))
            {
                List<Item> itemList = ((Category)e.Item.DataItem).Items.Where(i => i.SiteID.Equals(RewriteUrlHelper.SiteID)).AsQueryable().AddCriteriaTree(this.UsefulLinksItemsDefaultCriteria, true).AddOrder(this.OrderBy).ToList();
                var rptItems = (e.Item.FindControl("rptChildItems") as MultiTemplateRepeater);
                if (null != rptItems)
                {
                    rptItems.DataSource = new CustomDataSource(itemList, itemList.Count);
                    rptItems.DataBind();
                }
                // Child rows have no further fallback and are hidden as soon as their own filtered
                // list is empty.
                if (itemList.Count == 0)
                        e.Item.Visible = false;
            }
        }

        /// <summary>
        /// Returns null when the data item's Items value is not an IList&lt;Item&gt;; here ordering
        /// is applied before the criteria filter.
        /// </summary>
        protected CustomDataSource ItemsDataSource(object dataItem)
        {

            object value = Utils.GetValue(dataItem, "Items");
            IList<Item> list = value as IList<Item>;
            if (list != null)
            {
                List<Item> itemList = list.AsQueryable<Item>().AddOrder(this.OrderBy).AddCriteriaTree(this.UsefulLinksItemsDefaultCriteria, true).ToList<Item>();
                CustomDataSource dataSource = new CustomDataSource(itemList, itemList.Count<Item>());
                return dataSource;
            }
            else
                return null;
        }


        public List<OrderByStruct> OrderBy
        {
            // An empty or unset DefaultOrderByUsefulLinks means a single ascending sort on Weight.
            get { if (!string.IsNullOrEmpty(this.DefaultOrderByUsefulLinks)) return OrderByStruct.DecodeOrderBy(this.DefaultOrderByUsefulLinks); else { var p = new List<OrderByStruct>(); p.Add(new OrderByStruct("Weight", OrderDirection.Ascending)); return p; } }
        }

        public string DefaultOrderByUsefulLinks
        {
            // A null return tells OrderBy to fall back to its Weight default.
            get { if (this.ViewState["DefaultOrderByUsefulLinks"] != null) return (string)this.ViewState["DefaultOrderByUsefulLinks"]; else return null; }
            set { this.ViewState["DefaultOrderByUsefulLinks"] = value; }
        }

        public string UsefulLinksCategoriesDefaultCriteria
        {
            get { if (this.ViewState["UsefulLinksCategoriesDefaultCriteria"] != null) return (string)this.ViewState["UsefulLinksCategoriesDefaultCriteria"]; else return null; }
            set { this.ViewState["UsefulLinksCategoriesDefaultCriteria"] = value; }
        }
        public string UsefulLinksItemsDefaultCriteria
        {
            get { if (this.ViewState["UsefulLinksItemsDefaultCriteria"] != null) return (string)this.ViewState["UsefulLinksItemsDefaultCriteria"]; else return null; }
            set { this.ViewState["UsefulLinksItemsDefaultCriteria"] = value; }
        }


        public string CategoryFeaturedLinks
        {
            get { if (this.ViewState["CategoryFeaturedLinks"] != null) return (string)this.ViewState["CategoryFeaturedLinks"]; else return null; }
            set { this.ViewState["CategoryFeaturedLinks"] = value; }
        }

        public string UsefulLinksImageWidth
        {
            // Defaults to "612" until a value is stored in ViewState.
            get { if (this.ViewState["UsefulLinksImageWidth"] != null) return (string)this.ViewState["UsefulLinksImageWidth"]; else return "612"; }
            set { this.ViewState["UsefulLinksImageWidth"] = value; }
        }

        public string UsefulLinksImageHeight
        {
            // Defaults to "410" until a value is stored in ViewState.
            get { if (this.ViewState["UsefulLinksImageHeight"] != null) return (string)this.ViewState["UsefulLinksImageHeight"]; else return "410"; }
            set { this.ViewState["UsefulLinksImageHeight"] = value; }
        }
    }
}
