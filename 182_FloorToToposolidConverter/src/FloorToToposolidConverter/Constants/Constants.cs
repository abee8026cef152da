namespace FloorToToposolidConverter.Constants
{
    internal static class Constants
    {
        /// <summary>
        /// The property that holds an item's R-tree box.
        /// </summary>
        internal const string BOUNDING_BOX_PROPERTY_NAME = "Rectangle";
    }
}
