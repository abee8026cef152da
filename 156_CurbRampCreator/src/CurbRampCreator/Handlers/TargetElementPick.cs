namespace CurbRampCreator.Handlers
{
    /// <summary>
    /// Set while the ramp target is being picked.
    /// </summary>
    public enum TargetElementPick
    {
        None,
        TargetPick
    }
}
