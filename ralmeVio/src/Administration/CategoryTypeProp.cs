/*
 * Supplies a base for category-driven administration modules whose access level and category type
 * live in ViewState, so both survive postbacks. The category type string builds the names of
 * related admin pages, and PageExists checks such a name against the site's admin page aliases.
 * RemoveCacheKeyForItem clears cached featured-links slideshow entries affected by an item.
 */
using System.Data.Linq.SqlClient;
using System.Linq;
using System.Web;
using ralmeVio.CMS;
using ralmeVio.CMS.Data;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;

namespace ralmeVio.Administration
{
    public abstract class CategoryTypeProp : AdministrationModule
    {
        public override CMS.PermissionLevel Role
        {
            get
            {
                return AccessLevel;
            }
        }

        public bool PageExists(string pageName)
        {
            // A name such as LinksCategories is looked up as LinksCategories.aspx; a result of -1
            // means no such page exists.
            return AdminPage.GetIdByPageAlias(string.Format("{0}.aspx", pageName), SiteId) != -1;
        }

        public CMS.PermissionLevel AccessLevel
        {
            get
            {
                // The first read stores None, so later reads can cast without a null check.
                if (ViewState["AccessLevel"] == null)
                    ViewState["AccessLevel"] = CMS.PermissionLevel.None;

                return (PermissionLevel)ViewState["AccessLevel"];
            }
            set
            {
                ViewState["AccessLevel"] = value;
            }
        }
        /// <summary>
        /// Every permission check passes; the effective level is exposed only through Role.
        /// </summary>
        protected override bool HasAccess(CMS.PermissionLevel role)
        {
            return true;
        }
        public string CategoryType
        {
            get
            {
                if (ViewState["CategoryType"] != null)
                    return (string)ViewState["CategoryType"];
                return "Links";
            }
            set
            {
                ViewState["CategoryType"] = value;
            }
        }
        public int CategoryTypeId
        {
            get
            {
                var result = 0;
                if (ViewState["CategoryTypeId"] != null)
                    return (int)ViewState["CategoryTypeId"];

                return result;
            }
            set
            {
                ViewState["CategoryTypeId"] = value;
            }
        }
        /// <summary>
        /// With the default type Links, these properties yield ItemLinksEdit, LinksCategoryEdit,
        /// LinksCategories, ItemsLinks and LinksOrder.
        /// </summary>
        protected string EditItem
        {
            get { return "Item" + CategoryType + "Edit"; }
        }

        protected string EditCategory
        {
            get { return CategoryType + "CategoryEdit"; }
        }

        protected string ListCategories
        {
            get { return CategoryType + "Categories"; }
        }

        protected string ListItems
        {
            get { return "Items" + CategoryType; }
        }

        protected string ItemsOrder
        {
            get { return CategoryType + "Order"; }
        }

        protected void RemoveCacheKeyForItem(int itemId)
        {
            CacheUtil.SiteId = SiteId;
            CacheUtil cache = new CacheUtil();

            var searchExpression = string.Empty;
            var sectionId = 0;

            var categoryId = 0;

            var item = Item.GetItemByID(itemId);
            
            // An unknown item id leaves the cache untouched.
            if (item == null)
                return;

            categoryId = item.CategoryID;

            // Only FeaturedLinks settings on this site's pages are checked, and each value must
            // parse as a search expression id.
            var settings = Setting.AllSetting().Where(_ => _.Key == "FeaturedLinks" && _.Section.Page.SiteId == SiteId).ToList();
            foreach (var setting in settings)
            {
                int expressionId;
                if (setting.Section.Page.SiteId == SiteId && int.TryParse(setting.Value, out expressionId))
                {
                    var expression = CMS.Data.Entities.SearchExpression.GetSearchExpressionByIdNoCache(expressionId);

                    // Matching is by substring, so category 5 also matches an expression
                    // containing 15. Any expression mentioning CategoryID also counts, as does an
                    // item whose category has parent id 72.
                    if (expression.Expression.IndexOf(categoryId.ToString()) != -1 || expression.Expression.IndexOf("CategoryID") != -1 || item.Category.ParentCategoryID == 72)
                    {
                        // A setting without a section uses 0 in the key.
                        sectionId = setting.SectionId ?? 0;
                        searchExpression = expression.Expression;
                        // Removal only takes effect if this key text, including the current server
                        // name, equals the key the entry was stored under.
                        var cacheKey = string.Format("LinksSlideshowXml-CreateThumbnails_SiteId:{0}_sectionId:{1}_HostName:{2}_searchExpression:{3}", SiteId, sectionId, HttpContext.Current.Request.ServerVariables["SERVER_NAME"], searchExpression);
                        cache.RemoveFromCache(cacheKey);
                    }
                }
            }
        }
    }
}
