/*
 * Immutable group of three points, stored in the order given to the constructor.
 */
using Autodesk.Revit.DB;

internal sealed class PointTriple
{
	private readonly XYZ first;
	private readonly XYZ second;
	private readonly XYZ third;

	public PointTriple(XYZ first, XYZ second, XYZ third)
	{
		this.first = first;
		this.second = second;
		this.third = third;
	}
}
