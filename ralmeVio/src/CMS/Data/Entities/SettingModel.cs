namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A setting as key and value: PageBase sets the section control's property named Key to Value.
    /// </summary>
    public class SettingModel
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
