namespace ralmeVio.Data
{
    /// <summary>
    /// An HTML editor whose HTML is its Text: the HTML editor of the stand-in for FCKeditor (a text area posted back
    /// with the form).
    /// </summary>
    public class CKEditorControl : FredCK.FCKeditorV2.FCKeditor
    {
        /// <summary>
        /// The HTML being edited.
        /// </summary>
        public string Text
        {
            get { return Value; }
            set { Value = value; }
        }
    }
}
