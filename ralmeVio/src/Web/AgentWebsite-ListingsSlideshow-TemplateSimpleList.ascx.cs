/*
 * Turns a slideshow section's settings into protected fields during page load. LoadPage registers
 * the simplyscroll script, takes the site id and loads the section named by SectionId. It then
 * reduces the type setting to the text "true" or "false" and reads an optional scroll speed from
 * an XML setting. Every field keeps its initializer value until LoadPage runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;

namespace ralmeVio.Web
{
    public class syriVoAgentWebsiteListingsSlideshowBase : syriVoAgentWebsiteModuleBase
    {
        protected int SiteId = 1;
        protected int SlideShowWidth = 0;
        protected int SlideShowHeight = 0;
        protected string SlideShowType = "";
        protected string SlideShowJson = "";
        protected string Fade = "false";
        protected string AutoScrollSpeed = "1";

        protected override void LoadPage()
        {
            ((PageBase)Page).AddCompositeScript("syriVo-jquery.simplyscroll");
            this.SiteId = RewriteUrlHelper.SiteID;
            Section section = Section.GetSectionById(SectionId);
            List<SettingModel> sectionSettings = section.SectionSettings;
            SlideShowType = sectionSettings.Key("SlideShowType");
            // int.Parse throws on a width or height that isn't a whole number, so both settings
            // must hold digits.
            SlideShowWidth = int.Parse(sectionSettings.Key("SlideShowWidth"));
            SlideShowHeight = int.Parse(sectionSettings.Key("SlideShowHeight"));

            // After this block SlideShowType is only "true" or "false". "Horizontal" gives "true";
            // "Fade" sets Fade to "true" and gives "false"; any other value gives "false".
            if (SlideShowType == "Fade")
            {
                Fade = "true";
                SlideShowType = "false";
            }
            else
            {
                if (SlideShowType == "Horizontal")
                    SlideShowType = "true";
                else
                    SlideShowType = "false";
            }
            SettingModel setting = sectionSettings.FirstOrDefault(i => i.Key == "SlideShowParams");
            if (setting != null)
            {
                // Malformed XML in SlideShowParams is swallowed, and the speed stays "1".
                try
                {
                    var doc = XDocument.Parse(setting.Value);
                    if (doc != null)
                    {
                        // For a value of <slideshow><parameters autoScrollSpeed="3"/></slideshow>
                        // this path sets AutoScrollSpeed to "3". A missing element or attribute
                        // leaves "1".
                        var element = doc.Element("slideshow");
                        if (element != null)
                        {
                            var parameters = element.Element("parameters");
                            if (parameters != null)
                            {
                                var autoScrollSpeed = parameters.Attribute("autoScrollSpeed");
                                if (autoScrollSpeed != null)
                                    AutoScrollSpeed = autoScrollSpeed.Value;
                            }
                        }
                    }
                }
                catch
                {

                }
            }
        }
    }
}
