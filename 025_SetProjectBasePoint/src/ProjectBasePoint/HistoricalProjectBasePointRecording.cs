namespace SetProjectBasePoint.ProjectBasePoint
{
    /// <summary>
    /// Names the transaction that sets the project's geographic coordinate system.
    /// </summary>
    public static class HistoricalProjectBasePointRecording
    {
        public static string HistoricalMethod() => "Set coordinate system";
    }
}
