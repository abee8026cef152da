/// <summary>
/// Adds no members to CurveNameProviderBase and is not sealed, so it can be subclassed.
/// </summary>
internal class CurveNameProvider : CurveNameProviderBase
{
}
