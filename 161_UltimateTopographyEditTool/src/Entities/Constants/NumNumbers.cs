namespace UltimateTopographyEditTool.Consts.Numbers
{
    /// <summary>
    /// The numbers the edit-sketch events count with.
    /// </summary>
    internal static class NumNumbers
    {
        public const int Zero = 0;
        public const int ZeroNumber = 0;
        public const int OneNumber = 1;
    }
}
