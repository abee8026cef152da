namespace FilledRegionMy
{
    /// <summary>
    /// Keys of the tools' texts, which Localizer translates.
    /// </summary>
    public static class Languages
    {
        public static class Selection
        {
            /// <summary>
            /// The prompt while floors are picked.
            /// </summary>
            public const string SelectionFloor = "filterSelectFloors";
        }
    }
}
