/*
 * Builds the agent slideshow XML. It parses the template it is given and points the template's
 * parameters at the site's image proxy. It then queries member sites, limited to agents shown in
 * the directory, and appends one thumb per agent with an image, a link, an HTML caption and the
 * agent's name. All of this happens in one CreateThumbnails override, which reads the data-source
 * rows in order and turns each into a thumb.
 */
using System;
using System.Web;
using System.Xml.Linq;
using ralmeVio.Handlers;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.DataCore;
using ralmeVio.Data.Entities;

namespace ralmeVio.Web.Handlers
{
    /// <summary>
    /// Only CreateThumbnails is replaced here; everything else is inherited from SlideShowXml.
    /// </summary>
    public class AgentsSlideShowXml : SlideShowXml
    {
        protected override XDocument CreateThumbnails(HttpContext context, SearchExpression searchExpression, int SiteId,
            string xmlStructure, string defaultOrderBy = null, string featuredOrderString = null, int iMaxFeaturedNumber = 8)
        {
            // The template must have a slideshow root holding a parameters element, or the proxy
            // line below throws a NullReferenceException.
            XDocument xmlDoc = XDocument.Parse(xmlStructure);

            // proxy
            xmlDoc.Element("slideshow").Element("parameters").SetAttributeValue("proxy", RewriterUrlUtil.GetFullBasePath() + "/imageProxy.ashx");

            var orderings = new System.Collections.Generic.List<OrderByStruct>();
            if (!string.IsNullOrEmpty(defaultOrderBy)) orderings = OrderByStruct.DecodeOrderBy(defaultOrderBy);
            
            var expr = searchExpression.Expression;
            
            // The directory filter is added only when the expression doesn't already mention it;
            // for an expression X the result is "(XAnd(ShowOnAgentDirectory@Equal@True))".
            if (searchExpression.Expression.IndexOf("ShowOnAgentDirectory") == -1)
                expr = "(" + searchExpression.Expression + "And(ShowOnAgentDirectory@Equal@True))";

            CustomDataSource ds = MemberSite.List(null, expr.ToString(), orderings, 0, iMaxFeaturedNumber, SiteId,
                false, featuredOrderString, true);

            // The loop bound is the smaller of the requested maximum and TotalItems: with the
            // default 8 and 20 matching agents it shows 8, and with 3 agents it shows 3.
            int top = (iMaxFeaturedNumber < ds.TotalItems) ? iMaxFeaturedNumber : ds.TotalItems;

            for (int i = 0; i < top; i++)
            {
                // Each ~ in MediaUrl is replaced by the full base path, so an application-relative
                // path such as ~/img/a.jpg becomes an absolute URL for the slideshow.
                string imgUrl = Utils.GetValue(ds[i], "MediaUrl").ToString().Replace("~", RewriterUrlUtil.GetFullBasePath());
                // The agent page link carries the MemberId as AgentId and goes through ToSeoUrl.
                string sURL = RewriterUrlUtil.ToSeoUrl(RewriterUrlUtil.GetFullBasePath() + "/" + RewriteUrlHelper.AgentPage(false) + "&AgentId=" + Utils.GetValue(ds[i], "MemberId").ToString());
                
                string officeEmail = Utils.GetValue(ds[i], "OfficeEmail").ToString();
                string officePhone = Utils.GetValue(ds[i], "OfficePhone").ToString();
                string cellPhone = Utils.GetValue(ds[i], "CellPhone").ToString();
                string description = Utils.GetValue(ds[i], "Description").ToString();
                string website = Utils.GetValue(ds[i], "Website").ToString();
                bool showWebsiteLink = Utils.GetBoolValue(ds[i], "Website");
                
                string memberTitle = syriVoResourceManager.GetTitleString(Utils.GetValue(ds[i], "Title").ToString());

                // When the Website field reads as true, the website address replaces the agent
                // page link everywhere below: the caption links, the Read More link and linkURL.
                if (showWebsiteLink) sURL = website;

                // The caption is a plain string. The office line and the description block appear
                // only when non-empty, and the cell line is emitted hidden. LINQ to XML stores the
                // string as escaped text, not as child elements.
                string caption =
                    "<p class=\"one\"><span class=\"onetitle\">Agent Name:</span>&nbsp;" + Utils.GetValue(ds[i], "Name").ToString() + "</p>" +
                    "<p class=\"four\"><span class=\"fourtitle\">" + memberTitle + "</span></p>" +
                    (!string.IsNullOrEmpty(officePhone) ? "<p class=\"two\"><span class=\"twotitle\">Office:</span> " + officePhone + "</p>" : "") +
                    (!string.IsNullOrEmpty(cellPhone) ? "<p class=\"eight\" style='display:none;'><span class=\"eighttitle\">Cell:</span> " + cellPhone + "</p>" : "") +
                    "<p class=\"three\"><span class=\"threetitle\"><a href=\"" + sURL + "\">view my listings</a></span></p>" +
                    "<p class=\"five\"><span class=\"fivewebsite\"><a href=\"" + sURL + "\">Website</a></span><span class=\"fiveemail\"><a href=\"mailto:" + officeEmail + "\">" + officeEmail + "</a></span></p>" + (!string.IsNullOrEmpty(description) ? "<span class='seven'>" + description + "&nbsp;<a href='" + sURL + "'>Read More</a></span>" : "");

                string description2 = Utils.GetValue(ds[i], "Name").ToString();

                // Each thumb is added after the root's current last node, so thumbs follow any
                // template content in data-source order.
                xmlDoc.Root.LastNode.AddAfterSelf(new XElement("thumb", new XElement("thumbURL", imgUrl), new XElement("linkURL", sURL),
                    new XElement("caption", caption), new XElement("description", description2), new XElement("target", "_self")));
            }

            return xmlDoc;
        }

         
    }
}
