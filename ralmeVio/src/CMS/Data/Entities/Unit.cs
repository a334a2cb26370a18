namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// The CMS type GeneratorUI.Data.cs names in place of System.Web.UI.WebControls.Unit (its alias "Unit");
    /// the file uses no member of it.
    /// </summary>
    public partial class Unit
    {
    }
}
