namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// How curves are grouped: by tangency or by all connections.
    /// </summary>
    internal enum CurveSetType
    {
        ByTangent = 0,
        AllConnected = 1
    }
}
