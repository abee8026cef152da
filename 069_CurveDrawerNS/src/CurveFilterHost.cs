/// <summary>
/// Sealed CurveCommandBase subclass that declares no members of its own.
/// </summary>
internal sealed class CurveFilterHost : CurveCommandBase
{
}
