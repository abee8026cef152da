namespace TreeAreaOutline.Handlers.ApplicationHandlers
{
    /// <summary>
    /// The pick stage: whole assemblies, or the elements inside them.
    /// </summary>
    public enum SelectOnTabMode
    {
        Assemblies,
        Elements
    }
}
