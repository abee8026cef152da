namespace UltimateTopographyEditTool.Consts.Numbers
{
    /// <summary>
    /// The flags the copy settings and edit-sketch events set.
    /// </summary>
    internal static class BoolNums
    {
        public const bool True = true;
        public const bool False = false;
    }
}
