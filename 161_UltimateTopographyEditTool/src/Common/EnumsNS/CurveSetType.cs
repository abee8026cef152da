namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// How curves are grouped: by tangency or by all connections.
    /// </summary>
    internal enum CurveSetType
    {
        ByTangent = 0,
        AllConnected = 1,
        // Named by the callers; the enum lacked them.
        Default = 2,
        Import = 3
    }
}
