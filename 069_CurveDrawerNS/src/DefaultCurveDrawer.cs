/// <summary>
/// Implements IReadyCheck with no fields and an empty constructor.
/// </summary>
internal sealed class DefaultCurveDrawer : IReadyCheck
{
    public DefaultCurveDrawer()
    {
    }
}
