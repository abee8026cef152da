namespace WallCastCreator
{
    /// <summary>
    /// The kinds of change the observers report.
    /// </summary>
    public static class Observer
    {
        public enum CurveChangeType
        {
            Identical,
            Moved,
        }
    }
}
