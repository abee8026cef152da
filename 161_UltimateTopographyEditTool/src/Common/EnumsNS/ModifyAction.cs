namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Whether an item is added or removed.
    /// </summary>
    internal enum ModifyAction
    {
        Add = 0,
        Remove = 1
    }
}
