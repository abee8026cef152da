/// <summary>
/// Adds nothing to CurveIntersectorBase; all of its behaviour is inherited.
/// </summary>
internal sealed class CurveIntersector : CurveIntersectorBase
{
}
