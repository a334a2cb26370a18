/*
 * A useful-links module control that lists the child categories of one configured category for the
 * current site, each with its items. Page_Load binds the rptCategories repeater, then
 * rptCategories_ItemDataBound fills each row's nested rptItems. The other protected helpers return
 * data sources for markup bindings. The configured category id and the item criteria are kept in
 * ViewState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.Components;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;

namespace ralmeVio.Web
{
	public class syriVoGuideUsefulLinksBase : syriVoModuleBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			BindData();
		}

		private void BindData()
		{
			// UsefulLinksCategoriesDefaultCriteria must hold a category id; int.Parse throws if it
			// is unset or not numeric. A child whose SiteID has no value makes .Value throw.
			Category c = Category.GetCategoriesByID(int.Parse(UsefulLinksCategoriesDefaultCriteria));
			List<Category> categories = new List<Category>();
			if (c != null)
				categories = c.Childs.Where(c1 => c1.SiteID.Value.Equals(RewriteUrlHelper.SiteID)).OrderBy(o => o.Weight).ToList();
			Repeater repeater = (Repeater)FindControl("rptCategories");
			if (repeater != null)
			{
				repeater.DataSource = categories;
				repeater.DataBind();
			}
		}

		protected IEnumerable SubCategories(Category category)
		{
			return category.Childs;
		}

		protected CustomDataSource CategoryItems(Category category)
		{
			// Unlike the row binding, this keeps every item of the category, with no site or
			// criteria filter.
			CustomDataSource cds = new CustomDataSource(category.Items.OrderBy(o => o.Weight).ToList(), category.Items.Count);
			return cds;
		}

		protected IEnumerable ItemFiles(object dataSource)
		{
			// dataSource must be an EntitySet<ItemDocument>, or the cast throws.
			return from f in (System.Data.Linq.EntitySet<ItemDocument>)dataSource orderby f.Weight select f;
		}

		protected void rptCategories_ItemDataBound(Object sender, RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType.Equals(ListItemType.Item) || e.Item.ItemType.Equals(ListItemType.AlternatingItem))
			{
				// Items are limited to the current site, then to UsefulLinksItemsDefaultCriteria,
				// then ordered by Weight. A category left with no items has its row hidden.
				List<Item> items = ((Category)e.Item.DataItem).Items.Where(i => i.SiteID.Equals(RewriteUrlHelper.SiteID)).AsQueryable().AddCriteriaTree(UsefulLinksItemsDefaultCriteria, true).OrderBy(o => o.Weight).ToList();
				MultiTemplateRepeater rptItems = e.Item.FindControl("rptItems") as MultiTemplateRepeater;
				if (rptItems != null)
				{
					rptItems.DataSource = new CustomDataSource(items, items.Count);
					rptItems.DataBind();
				}
				if (items.Count == 0)
					e.Item.Visible = false;
			}
		}

		protected CustomDataSource ItemsDataSource(Object dataItem)
		{
			object value = Data.Utils.GetValue(dataItem, "Items");
			System.Collections.Generic.IList<Item> items = value as System.Collections.Generic.IList<Item>;
			if (items != null)
			{
				// Here sorting comes before the criteria, the reverse of the row binding. Returns
				// null when the Items member is not an IList<Item>.
				var tmp = items.AsQueryable().OrderBy(i => i.Weight).AddCriteriaTree(UsefulLinksItemsDefaultCriteria, true).ToList();
				CustomDataSource ads = new CustomDataSource(tmp, tmp.Count);
				return ads;

			}
			return null;
		}

		/// <summary>
		/// Stored in ViewState so the value survives postbacks; reads as null until it is set.
		/// </summary>
		public string UsefulLinksCategoriesDefaultCriteria
		{
			get
			{
				if (ViewState["UsefulLinksCategoriesDefaultCriteria"] != null)
					return (string)ViewState["UsefulLinksCategoriesDefaultCriteria"];
				else
					return null;
			}
			set
			{
				ViewState["UsefulLinksCategoriesDefaultCriteria"] = value;
			}
		}

		/// <summary>
		/// Criteria tree applied to items both in the row binding and in ItemsDataSource; like the
		/// category id, it lives in ViewState and is null until set.
		/// </summary>
		public string UsefulLinksItemsDefaultCriteria
		{
			get
			{
				if (ViewState["UsefulLinksItemsDefaultCriteria"] != null)
					return (string)ViewState["UsefulLinksItemsDefaultCriteria"];
				else
					return null;
			}
			set
			{
				ViewState["UsefulLinksItemsDefaultCriteria"] = value;
			}
		}
	}
}
