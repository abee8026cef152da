namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS
{
    /// <summary>
    /// The name of the point selector's transaction that takes every highlight off.
    /// </summary>
    internal static class Initial
    {
        public const string UnhighlightedAllTrans = "Unhighlight All";
    }
}
