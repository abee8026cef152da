/// <summary>
/// default(SurfaceMatchMode) is Ini.
/// </summary>
internal enum SurfaceMatchMode
{
    Ini = 0,
    Restart = 1,
    MatchReferenceSurfaceIndividualy = 2,
}
