/*
 * Event data carrying one category identifier, given to the constructor and exposed as CatID.
 */
namespace ralmeVio.Web
{
    using System;

    [Serializable]
    public class CatPopupEventArgs : EventArgs
    {
        public CatPopupEventArgs(int catId)
        {
            CatID = catId;
        }

        public int CatID { get; set; }
    }
}
