/// <summary>
/// How the boundary of a floor with openings is rebuilt: Ok rebuilds it around the openings,
/// UserAbort and Default keep the sketch, DesignFloorMode always takes the sketch profile.
/// </summary>
internal enum FloorMode
{
    Default = 0,
    Ok = 1,
    UserAbort = 2,
    DesignFloorMode = 3,
}
