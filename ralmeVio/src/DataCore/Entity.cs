namespace ralmeVio.DataCore
{
    /// <summary>
    /// An entity stored through TContext: Save inserts it when it is new and writes the session's changes; Delete
    /// removes it.
    /// </summary>
    public abstract class Entity<TContext> where TContext : DataContextBase, new()
    {
        public virtual void Save()
        {
            var table = Factory<TContext>.Session.Tracked(GetType());
            if (!table.Contains(this))
                table.Insert(this);
            Factory<TContext>.SubmitChanges();
        }

        public virtual void Delete()
        {
            Factory<TContext>.Remove(this);
            Factory<TContext>.SubmitChanges();
        }
    }
}
