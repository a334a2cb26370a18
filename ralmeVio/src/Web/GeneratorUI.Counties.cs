/*
 * Copies a county's city and zip hierarchy into a site or deletes it from one. It also checks
 * whether a page alias is free, picks a details page from a results page type, and rewrites
 * overview link blocks in a site's static HTML. AddCountyToSite saves a site-scoped county and
 * then calls AddTownsToCounty, which passes each saved parent's Id down as its children's
 * ParentId. RemoveCountyFromSite deletes in the reverse order, children before parents.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.CMS;
using Page = ralmeVio.CMS.Data.Entities.Page;
using Section = ralmeVio.CMS.Data.Entities.Section;
using ralmeVio.Data.Entities;
using System.Linq;
using ralmeVio.CMS.Data;

namespace ralmeVio.Web {
	public partial class GeneratorUI : WebsitesAdminBase {

		protected void AddCountyToSite( int originalCountyId, int siteId) {
			// get new county from old county
			County newCounty, oldCounty = (County)Aux.GetEntityById(originalCountyId);
			// Looks up the county with the same name for siteId; the copy below is built from this
			// match, not from oldCounty.
			County checkCounty = Aux.GetEntityByName<County>(oldCounty.Name, siteId );
			// A null SiteId on the match means it is not yet assigned to a site, so a copy is
			// created; otherwise the call does nothing.
			if (checkCounty.SiteId == null) {
				County county = new County {Name = checkCounty.Name, ParentId = checkCounty.ParentId, SiteId = siteId, Type = AuxType.County
				};
				newCounty = county;
				// The save comes before AddTownsToCounty because newCounty.Id is read afterwards
				// as the parent id for the copied cities.
				Aux.SaveOrUpdateEntity<County>(newCounty);
				// Add towns
				AddTownsToCounty(checkCounty, siteId, newCounty.Id);
			}
		}

		protected void AddTownsToCounty( County oldCounty, int siteId, int newCountyId) {
			List<City> towns = Aux.List<City>(oldCounty).ToList();
			foreach (City town in towns) {
				City newTown = new City {Name = town.Name, ParentId = newCountyId, SiteId = siteId, Type = AuxType.City
				};
				// newTown.Id is read after this save and becomes the ParentId of each copied zip.
				Aux.SaveOrUpdateEntity<City>(newTown);
     
				List<Zip> zips = Aux.List<Zip>(town).ToList();
				foreach (Zip zip in zips) {
					Zip newZip = new Zip {Name = zip.Name, ParentId = newTown.Id, SiteId = siteId, Type = AuxType.Zip
					};
					Aux.SaveOrUpdateEntity<Zip>(newZip);
				}     
			}
		}

		protected void RemoveCountyFromSite( int originalCountyId, int siteId) {
			// get new county from old county
			County oldCounty = (County)Aux.GetEntityById(originalCountyId);
			County checkCounty = Aux.GetEntityByName<County>(oldCounty.Name, siteId );
			// Deletes only when the match belongs to this site; a null SiteId makes Equals return
			// false.
			if (checkCounty.SiteId.Equals(siteId)) {
				// Remove towns
				List<City> towns = Aux.List<City>(checkCounty).ToList();
				// Each city's zips are deleted before the city, and the county is deleted last.
				foreach (City town in towns) {
					List<Zip> zips = Aux.List<Zip>(town).ToList();
					foreach (Zip zip in zips) {
						// Remove zip
						Aux.Delete<Zip>(zip);
					}
					// Remove town
					Aux.Delete<City>(town);
				}
				// Remove county
				Aux.Delete<County>(checkCounty);
			}
		}

		protected bool PageAliasIsOK( int siteId, string pageAlias, out string error) {
			// The flag starts true and turns false when any page has the alias, ignoring case;
			// true therefore means the alias is unused and error is empty. Example: "About"
			// against an existing "about" returns false with the message.
			bool pageAliasExists = true;
			List<Page> pages = CMS.Data.Entities.Page.GetPagesBySiteNoCache(siteId);
			foreach (Page page in pages) {
				if (page.PageAlias.Equals(pageAlias, StringComparison.InvariantCultureIgnoreCase)) pageAliasExists = false;
			}
			if (!pageAliasExists) error = $"This Page Alias already exists for the current website: {pageAlias} !!! Please check again."; else error = "";
			return pageAliasExists;
		}

		protected void UpdateDetailsPageType(DropDownList ddlDetailsPage, DropDownList ddlResultsPageType) {
			ddlDetailsPage.Items.Remove(ddlResultsPageType.SelectedItem);
			// Setting SelectedValue to a value missing from the list throws; the empty catch keeps
			// the old selection, and focus still moves.
			try {
				switch (ddlResultsPageType.SelectedValue) {
					case "SoldListings":
						ddlDetailsPage.SelectedValue = "SoldProperty";
						break;
					case "FeaturedListings":
						ddlDetailsPage.SelectedValue = "FeaturedListingsDetails";
						break;
					case "RentalListings":
						ddlDetailsPage.SelectedValue = "RentalDetails";
						break;
					case "UnderContractListings":
						ddlDetailsPage.SelectedValue = "UnderContractDetails";
						break;
					case "OpenHouses":
						ddlDetailsPage.SelectedValue = "OpenHousesDetails";
						break;
					default:
						// Other results types drop "Other" and gain a "Subpage" prefix:
						// "OtherHomes" becomes "SubpageHomes".
						ddlDetailsPage.SelectedValue = $"Subpage{ddlResultsPageType.SelectedValue.Replace("Other", "")}";
						break;
				}
			} catch {
			}
			ddlDetailsPage.Focus();
		}

		protected void UpdateOverviewText( int siteId) {
			Page buyersPage = CMS.Data.Entities.Page.GetPageByTypeNoCache(siteId, PageType.Buyers);
			Page resourcesPage = CMS.Data.Entities.Page.GetPageByTypeNoCache(siteId, PageType.Resources);
			Page sellersPage = CMS.Data.Entities.Page.GetPageByTypeNoCache(siteId, PageType.Sellers);
			
			List<Page> pages = CMS.Data.Entities.Page.GetPagesBySiteNoCache(siteId);
			foreach (Page page in pages) {				
				Generator_OverviewTexts overview = Generator_OverviewTexts.GetOverviewByPageType((int)page.PageType);
				if (overview != null) {
					// Overviews is a comma-separated list of target pages; any name besides
					// buyers, sellers or resources is skipped.
					foreach (string name in overview.Overviews.Split(',')) {
						string linkOverview = overview.OverviewText.Replace("[link]", page.PageAlias);
						Page pageUpdate = null;
						switch (name) {
							case "buyers":
								pageUpdate = buyersPage;
								break;
							case "sellers":
								pageUpdate = sellersPage;
								break;
							case "resources":
								pageUpdate = resourcesPage;
								break;
						}
						if (pageUpdate != null) {
							// Only the first section with ModuleTypeId 252 is edited.
							Section section = pageUpdate.Sections
								.Where(b => b.ModuleTypeId.Equals(252))
								.FirstOrDefault();
							if (section != null && section.StaticHtml != null) {
								StaticHtml html = section.StaticHtml;
								// The block markers come from the page type, so Blog gives
								// "<!--Blog-->" and "<!--!Blog-->"; Search uses MLSSearch instead.
								string strStart = $"<!--{(page.PageType.ToString() == "Search" ? "MLSSearch" : page.PageType.ToString()) }-->";
								string strEnd = $"<!--!{(page.PageType.ToString() == "Search" ? "MLSSearch" : page.PageType.ToString())}-->";
								string content = section.StaticHtml.Content;
								if (content.IndexOf(strStart) != -1 && content.IndexOf(strEnd) != -1) {
									// Takes the text from the start of the start marker through
									// the end of the end marker and swaps it for the new overview.
									string val = content.Substring(content.IndexOf(strStart), content.IndexOf(strEnd) + strEnd.Length - content.IndexOf(strStart));
									html.Content = html.Content.Replace(val, linkOverview);
									content = html.Content;
									StaticHtml.Save(html);
								}
								// With neither marker present, the overview is inserted before
								// every "</ul>"; with only one marker present, nothing changes.
								if (content.IndexOf(strStart) == -1 && content.IndexOf(strEnd) == -1) {
									html.Content = html.Content.Replace("</ul>", $"{linkOverview}</ul>");
									StaticHtml.Save(html);
								}
							}
						}
					}
				}
			}
		}
	}
}
