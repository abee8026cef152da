namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS
{
    /// <summary>
    /// The point selector's transaction names and the log lines it writes with the pick cycle's
    /// number after them.
    /// </summary>
    internal static class Main
    {
        public const string StartSelectionMainWithTransName = "Start Selection";
        public const string UpdatePreviewCreasesTransName = "Update Preview Creases";
        public const string HighlightAllTransName = "Highlight All";
        public const string PickObjectCycleNumberMassage = "Pick object cycle: ";
        public const string StartPickRectangularSelectionMassage = "Start pick rectangular selection, cycle: ";
    }
}
