/// <summary>
/// Derives from CurveCommandBase and adds one private activity flag.
/// </summary>
internal sealed class CurveFilterHelper: CurveCommandBase
{
	private bool _isActive;
}
