namespace ralmeVio.Data
{
    /// <summary>
    /// The categories of the admin dashboard's tips (the code lists the members; it names none).
    /// </summary>
    public enum TipsCategory
    {
    }
}
