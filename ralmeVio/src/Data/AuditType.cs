namespace ralmeVio.Data
{
    /// <summary>
    /// The kinds of audit entries; the flyer page names the type and uses no member.
    /// </summary>
    public enum AuditType
    {
    }
}
