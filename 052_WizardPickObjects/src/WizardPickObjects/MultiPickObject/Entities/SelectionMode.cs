namespace WizardPickObjects.MultiPickObject.Entities
{
    /// <summary>
    /// How the caller means a session's picks to combine with what it already holds.
    /// </summary>
    public enum SelectionMode
    {
        Add,
        Replace,
        Multiple,
        ElementsInBothFilters
    }
}
