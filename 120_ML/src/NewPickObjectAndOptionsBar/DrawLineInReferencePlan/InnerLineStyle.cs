namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    /// <summary>
    /// Стиль отображения линий при рисовании в рабочей плоскости
    /// </summary>
    public enum InnerLineStyle
    {
        Sketch,
        Move,
        Highlight,
        /// <summary>
        /// CrossLine exists only here, not in the multiple-selection InnerLineStyle.
        /// </summary>
        CrossLine
    }
}
