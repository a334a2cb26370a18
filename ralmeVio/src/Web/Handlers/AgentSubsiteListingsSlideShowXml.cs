/*
 * Narrows the listing search used by the base slide-show XML builder, then hands off to it, and
 * maps a listing status to the details page that thumbnails link to. CreateThumbnails overwrites
 * any incoming searchExpression.Expression. It uses either the section's website-featured filter
 * or the subsite agent's active listings, depending on the query string.
 */
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using System;
using System.Web;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ralmeVio.Web.Handlers
{
	public class AgentSubsiteListingsSlideShowXml : ListingsSlideShowXml
	{
		protected override PageType GetDetailsPageType(string listingStatus)
		{
			var detailsPageType = PageType.ListingForSaleDetailsPage;
			// Enum.Parse throws when the status text names no ListingStatus member. ForRent and
			// Rented get their own pages, and every other status keeps the for-sale page.
			var status = (ListingStatus)Enum.Parse(typeof(ListingStatus), listingStatus);
			switch (status)
			{
				case ListingStatus.ForRent:
					detailsPageType = PageType.ListingForRentDetailsPage;
					break;
				case ListingStatus.Rented:
					detailsPageType = PageType.ListingFRentedDetailsPage;
					break;
				default:
					break;
			}
			return detailsPageType;
		}

		protected override System.Xml.Linq.XDocument CreateThumbnails(HttpContext context, SearchExpression searchExpression, int SiteId, string xmlStructure, string defaultOrderBy, string featuredOrderString, int iMaxFeaturedListingsNumber)
		{
			var section = Section.GetSectionById(SectionId);
			var sectionSettings = section.SectionSettings;

			if ("On".Equals(context.Request.QueryString["ShowWebsiteFeatured"]))
			{
				//Filtro para tener los listings que se mostraran en Featured (Website Featured)
				var viewAllListingsKey = SiteExtensions.Key(sectionSettings, "AdminEditListings");
				//Filtro para tener los listings que se deben mostrar (Activos y que tengan fotos)
				var filterExpression = viewAllListingsKey + "And" + "((Status@Equal@Active)And(WithPhotos@Equal@True))";
				searchExpression.Expression = string.Format("({0})", filterExpression);
			}
			else
			{
				var pIdAgente = context.Request.QueryString["CustomAgentPOC"];
				int iAgentId;
				// A missing or non-numeric CustomAgentPOC leaves iAgentId at 0, so the filter
				// becomes AgentId@Equal@0.
				int.TryParse(pIdAgente, out iAgentId);
				searchExpression.Expression = string.Format("((Status@Equal@Active)And(AgentId@Equal@{0}))", iAgentId);
				//Filtro para tener los listings del agente del subsitio
			}
			return base.CreateThumbnails(context, searchExpression, SiteId, xmlStructure, defaultOrderBy, featuredOrderString, iMaxFeaturedListingsNumber);
		}
	}
}
