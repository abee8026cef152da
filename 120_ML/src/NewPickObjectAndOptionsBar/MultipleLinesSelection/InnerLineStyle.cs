namespace ML.NewPickObjectAndOptionsBar.MultipleLinesSelection
{
    /// <summary>
    /// Стиль отображения линий при выборе
    /// </summary>
    public enum InnerLineStyle
    {
        /// <summary>
        /// Same name as the DrawLineInReferencePlan enum, which adds CrossLine.
        /// </summary>
        Sketch,
        Move,
        Highlight
    }
}
