namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The level of a school; the editors name the elementary level two ways.
    /// </summary>
    public enum SchoolCategory
    {
        Elementary = 0,
        ElemntarySchool = Elementary
    }
}
