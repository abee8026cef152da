namespace UltimateTopographyEditTool
{
    /// <summary>
    /// The names of the surface-from-edge tool's transactions.
    /// </summary>
    internal static class StatesConstants
    {
        public const string DeletePreviewPointsCommandName = "Delete Preview Points";
        public const string ChangeEdgeCollectionHeight = "Change Edge Collection Height";
        public const string UpdateCreasePreviews = "Update Crease Previews";
        public const string FromEdgeHighlight = "From Edge Highlight";
        public const string HighlightBySurfaceFromEdgeCommand = "Highlight By Surface From Edge";
    }
}
