namespace ralmeVio.Administration
{
    using ralmeVio.DataCore;
    using ralmeVio.Web;
    using ralmeVio.CMS;
    using System.Web.UI.WebControls;

    /// <summary>
    /// The tips module interface.
    /// </summary>
    public abstract class TipsBoxModule : BoxModule
    {
        /// <summary>
        /// The view tips.
        /// </summary>
        public static string ViewTips
        {
            get
            {
                var viewTips = string.Empty;
                // A user without a DefaultViewTips setting gets an empty string, never null.
                if (!string.IsNullOrEmpty(AdministrationModule.LoggedUser.Setting("DefaultViewTips")))
                {
                    viewTips = AdministrationModule.LoggedUser.Setting("DefaultViewTips");
                }

                return viewTips;
            }
        }

        /// <summary>
        /// The data source.
        /// </summary>
        /// <returns>
        /// The custom data source.
        /// </returns>
        public virtual CustomDataSource DataSource()
        {
            // Derived modules supply the data; the base returns null, so binding shows an empty
            // repeater.
            return null;
        }

        /// <summary>
        /// The bind data.
        /// </summary>
        /// <param name="rpTips">
        /// The repeater tips.
        /// </param>
        protected void BindData(Repeater rpTips)
        {
            rpTips.DataSource = this.DataSource();
            rpTips.DataBind();
        }
    }
}
