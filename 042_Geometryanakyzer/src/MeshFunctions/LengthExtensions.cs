namespace Geometryanakyzer.MeshFunctions;

/// <summary>
/// Lengths given in millimetres, in feet (the host's internal unit).
/// </summary>
internal static class LengthExtensions
{
    public static double MmToFoots(this int millimetres)
    {
        return millimetres / 304.8;
    }
}
