namespace prjAAWProperties.Common
{
    /// <summary>
    /// The user's choice in the window, which the handler reads when the pick it waits in ends.
    /// </summary>
    public enum State
    {
        Unknown,
        Apply,
        Cancel,
        Finish
    }
}
