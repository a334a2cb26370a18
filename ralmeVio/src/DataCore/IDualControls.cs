namespace ralmeVio.DataCore
{
    /// <summary>
    /// A search control made of two inputs (a range of prices or dates) whose value travels in the query string as
    /// one text.
    /// </summary>
    public interface IDualControls
    {
        string GetValue();

        void LoadValues(string value);
    }
}
