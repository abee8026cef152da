/// <summary>
/// Sketch element view fixed to length units for the given window handle.
/// </summary>
internal sealed class UnitTypedHelper : SketchElementView
{
	public UnitTypedHelper(nint handle)
		: base(handle, InternalUnitType.Length)
	{
	}
}
