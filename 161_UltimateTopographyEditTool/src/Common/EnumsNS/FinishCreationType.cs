namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// How creation finishes: new element, modify existing, or neither.
    /// </summary>
    internal enum FinishCreationType
    {
        CreateNew = 0,
        Modify = 1,
        None = 2,
        // Named by the callers; the enum lacked them.
        Add = 3,
        Default = 4,
        FinishFloor = 5,
        RecreateOneFromPolyline = 6
    }
}
