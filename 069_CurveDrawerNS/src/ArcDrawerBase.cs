/// <summary>
/// Sealed subclass of CurveCommandBase with only an empty parameterless constructor.
/// </summary>
internal sealed class ArcDrawerBase : CurveCommandBase
{
    public ArcDrawerBase()
    {
    }
}
