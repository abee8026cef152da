namespace InsertCivilData
{
    /// <summary>
    /// Element kinds of the civil XML, read by their names: LineFilletMaster matches a profile point node's name
    /// against nameof of the vertical curve kinds.
    /// </summary>
    internal static class RalteFen
    {
        internal enum _Infra
        {
            _VerticalCurve,
            _ArcVerticalCurve,
            _VerticalAsymmetricCurve
        }
    }
}
