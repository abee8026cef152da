namespace CurbRampCreator.Handlers
{
    /// <summary>
    /// Whether the session goes on or the window has closed it.
    /// </summary>
    public enum GlobalType
    {
        Run,
        Exit
    }
}
