<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Web.syriVoAgentWebsiteListingsSlideshowBase" %>
<%-- The agent's listings (or, as the agent's subsite chooses, the website's featured ones) as a simple list that
     scrolls (jquery.simplyscroll) or fades, sized and set up from the section's SlideShow* settings. --%>
<div class="agent-website-listings-slideshow" style="width:<%= SlideShowWidth %>px;height:<%= SlideShowHeight %>px;overflow:hidden;">
  <ul id="<%= ClientID %>_list" class="simply-scroll-list"></ul>
</div>
<script type="text/javascript">
  (function () {
    var list = document.getElementById('<%= ClientID %>_list');
    var request = new XMLHttpRequest();
    request.open('GET', '<%= ResolveUrl("~/AgentSubsiteListingsSlideShowXml.ashx") %>?SiteId=<%= SiteId %>&SectionId=<%= SectionId %>&CustomAgentPOC=<%= CustomAgentPOC %><%= ralmeVio.Data.Entities.MemberSite.GetByMemberIdSiteId(CustomAgentPOC, SiteId) != null && ralmeVio.Data.Entities.MemberSite.GetByMemberIdSiteId(CustomAgentPOC, SiteId).AgentSubsiteSlideMyListings == ralmeVio.Data.Entities.AgentSubsiteSlideType.WebsiteFeatured ? "&ShowWebsiteFeatured=On" : "" %>');
    request.onload = function () {
      var thumbs = request.responseXML ? request.responseXML.getElementsByTagName('thumb') : [];
      for (var i = 0; i < thumbs.length; i++) {
        var text = function (name) { var e = thumbs[i].getElementsByTagName(name)[0]; return e ? e.textContent : ''; };
        var item = document.createElement('li'), link = document.createElement('a'), picture = document.createElement('img'), caption = document.createElement('div');
        link.setAttribute('href', text('linkURL'));
        picture.setAttribute('src', text('thumbURL'));
        picture.setAttribute('height', '<%= SlideShowHeight %>');
        caption.className = 'caption';
        caption.innerHTML = text('caption');
        link.appendChild(picture);
        item.appendChild(link);
        item.appendChild(caption);
        list.appendChild(item);
      }
      if (<%= Fade %>) {
        var items = list.getElementsByTagName('li'), shown = 0;
        for (var j = 1; j < items.length; j++) items[j].style.display = 'none';
        if (items.length > 1)
          setInterval(function () { items[shown].style.display = 'none'; shown = (shown + 1) % items.length; items[shown].style.display = ''; }, 4000);
      }
      else if (window.jQuery && jQuery.fn.simplyScroll)
        jQuery(list).simplyScroll({ horizontal: <%= SlideShowType %>, speed: <%= AutoScrollSpeed %>, autoMode: 'loop' });
    };
    request.send();
  })();
</script>
