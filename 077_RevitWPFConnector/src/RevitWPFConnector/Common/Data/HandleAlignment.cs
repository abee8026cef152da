namespace RevitWPFConnector.Common.Data
{
    /// <summary>
    /// The alignment applied on the axis along which the handle is dragged.
    /// </summary>
    public enum HandleAlignment
    {
        // Left | Right | Front | Back | Bottom | Top
        Left,
        /// <summary>
        /// Values come in opposite pairs along one axis: Left and Right, Front and Back, Bottom and
        /// Top.
        /// </summary>
        Right,
        Front,
        Back,
        Bottom,
        Top
    }
}
