/*
 * Plain holder of one wall face with its index, origin, range, loop and wall.
 */
using Autodesk.Revit.DB;

internal sealed class WallFaceData
{
	public WallFaceData()
	{
	}

	public int Index;

	public XYZ Origin;

	public Face Face;

	public double Start;

	public double End;

	public CurveLoop Loop;

	public Wall Wall;
}
