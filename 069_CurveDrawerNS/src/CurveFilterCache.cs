/// <summary>
/// Sealed class with no state beyond an empty parameterless constructor.
/// </summary>
internal sealed class CurveFilterCache
{
    public CurveFilterCache()
    {
    }
}
