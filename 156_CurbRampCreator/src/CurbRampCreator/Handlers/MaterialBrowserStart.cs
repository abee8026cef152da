namespace CurbRampCreator.Handlers
{
    /// <summary>
    /// Set when the window's catalog button asks for the material browser.
    /// </summary>
    public enum MaterialBrowserStart
    {
        None,
        Start
    }
}
