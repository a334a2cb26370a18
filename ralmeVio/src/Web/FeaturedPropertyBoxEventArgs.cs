/*
 * Event arguments that carry one CMS Section. The Section is set once in the constructor and
 * exposed read-only. Marked Serializable, so binary serialization of an instance also needs
 * Section to be serializable.
 */
using System;
using System.Data.Linq;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Components;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;

namespace ralmeVio.Web
{
    [Serializable()]
    public class FeaturedPropertyBoxEventArgs : EventArgs
    {
        private Section featuredPropertySection;


        public FeaturedPropertyBoxEventArgs(Section featuredPropertySection)
        {
            this.featuredPropertySection = featuredPropertySection;
        }

        public Section FeaturedPropertySection
        {
            get { return featuredPropertySection; }
        }
    }
}
