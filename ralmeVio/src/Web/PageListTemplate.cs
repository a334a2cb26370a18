using System;
using ralmeVio.CMS.Data.Entities;

#region

#endregion

namespace ralmeVio.Web
{
    /// <summary>
    /// Represents a xml element that defines a template. This allows a pagelist element definition to load itemtemplates based on the values of the object at runtime.
    /// 
    /// An example: Displaying single line or multi-line listings based on MLS that it was posted to and separate templates based on residential/commercial. 
    /// This eliminates the need already built items templates and creating new pagelist dataquery.
    /// </summary>
    [Serializable]
    public class PageListTemplate
    {
        /// <summary>
        /// Kept for serialization; callers build instances from a ListTemplate.
        /// </summary>
        private PageListTemplate() { }

        /// <summary>
        /// Copies the template definition's id, expression and both item template paths.
        /// </summary>
        public PageListTemplate(ListTemplate listTemplate)
        {
            Id = listTemplate.Id;
            Expression = listTemplate.Expression;
            ItemPath = listTemplate.ItemTemplatePath;
            AlternateItemPath = listTemplate.AlternateItemTemplatePath;
        }

        public Guid Id { get; set; }
        /// <summary>
        /// The expression that need to evaluate to true in order to load the alternatetemplate
        /// </summary>
        public string Expression { get; private set; }
        /// <summary>
        /// The path to the first item template
        /// </summary>
        public string ItemPath { get; private set; }
        /// <summary>
        /// The path to the alternate item template
        /// </summary>
        public string AlternateItemPath { get; private set; }
    }
}
