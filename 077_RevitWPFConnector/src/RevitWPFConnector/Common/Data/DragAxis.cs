namespace RevitWPFConnector.Common.Data
{
    /// <summary>
    /// The axis in which the handle should be constrained in.
    /// </summary>
    public enum DragAxis
    {
        /// <summary>
        /// Each value names the single axis along which a handle may be dragged.
        /// </summary>
        X,
        Y,
        Z
    }
}
