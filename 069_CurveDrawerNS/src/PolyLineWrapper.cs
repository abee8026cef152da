using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed partial class PolyLineWrapper: CurveProjectorBase
{
	private readonly IList<Curve> _segments;

	/// <summary>
	/// Registers three keys with the base class in a fixed order: the polyline itself, its
	/// signature from GetSignature, then its coordinate count. The segments from ToSegments are
	/// stored between the second and third key.
	/// </summary>
	public PolyLineWrapper(PolyLine polyLine)
	{
		AddKey(polyLine);
		AddKey(GetSignature(polyLine));
		_segments = ToSegments(polyLine);
		AddKey(polyLine.NumberOfCoordinates);
	}
}
