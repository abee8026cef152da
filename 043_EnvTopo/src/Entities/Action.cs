namespace EnvTopo.Entities
{
    /// <summary>
    /// What the selection loop does next: pick again, or stop (cancelled or finished).
    /// </summary>
    public enum Action
    {
        StartSelection,
        Cancel,
        Finish
    }
}
