namespace ModifyTopography.Common.Entities
{
    /// <summary>
    /// Whether the edit group in progress is rolled back (a preview) or assimilated (accepted).
    /// </summary>
    public enum StateOfChanges
    {
        RollbackChanges,
        AssimilateChanges
    }
}
