namespace ML.NewPickObjectAndOptionsBar.MultipleLinesSelection
{
    /// <summary>
    /// Режим хайлайтинга при итерации изоотметок.
    /// </summary>
    public enum HighlightAction
    {
        Unhighlight,
        HighlightNew,
        /// <summary>
        /// Values follow declaration order from zero; reordering changes cast values.
        /// </summary>
        Invert,
        AddToHighlighted
    }
}
