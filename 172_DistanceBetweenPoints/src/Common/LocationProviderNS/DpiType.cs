namespace DistanceBetweenPoints.Common.LocationProviderNS;

/// <summary>
/// Ways of reading a screen's DPI: effective, angular or raw.
/// </summary>
public enum DpiType
{
    Effective,
    Angular,
    Raw
}
