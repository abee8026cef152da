namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// default(SurfaceMatchMode) is Ini.
/// </summary>
internal enum SurfaceMatchMode
{
    Ini = 0,
    Restart = 1,
    MatchReferenceSurfaceIndividualy = 2,
}
