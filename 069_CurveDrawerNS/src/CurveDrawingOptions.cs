/*
 * Implements ICurveSettings as a mutable holder for curve event arguments, a crooked flag, modify
 * options and type, and the current curve type.
 */
using CurveDrawerNS.Misc;

internal sealed class CurveDrawingOptions: ICurveSettings
{
	private CurveEventArgs _curveEventArgs;

	private bool _isCrooked;

	private ModifyOptions _modifyOptions;

	private ModifyType _modifyType;

	public CurveDrawerNS.Misc.EnvCurveType CurveType { get; set; } = default!;
}
