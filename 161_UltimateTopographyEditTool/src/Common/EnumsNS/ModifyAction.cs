namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// Whether an item is added or removed.
    /// </summary>
    internal enum ModifyAction
    {
        Add = 0,
        Remove = 1,
        // Named by the callers; the enum lacked them.
        Added = 2,
        Insert = 3,
        Ignore = 4
    }
}
