namespace PlantingFamilyManager.Handlers
{
    /// <summary>
    /// Whether the material browser was opened from the tool (AfterBrowser: the next request
    /// reloads the window) or not.
    /// </summary>
    public enum MaterialBrowserStart
    {
        None,
        AfterBrowser
    }
}
