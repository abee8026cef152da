/*
 * Derives three booleans from one curve type at construction, so later reads cost nothing and stay
 * fixed.
 */
using CurveDrawerNS.Misc;

internal sealed partial class EnvCurveFlags
{
	private readonly bool _isEntireCurveSelected;

	private readonly bool _isLinearHitType;

	private readonly bool _isLinearType;

	public EnvCurveFlags(EnvCurveType envCurveType)
	{
		_isEntireCurveSelected = IsEntireCurveSelected(envCurveType);
		_isLinearType = IsLinearType(envCurveType);
		_isLinearHitType = IsLinearHitType(envCurveType);
	}
}
