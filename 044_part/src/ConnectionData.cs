/*
 * Plain holder pairing a position and angle with a wall side.
 */
using Autodesk.Revit.DB;

internal sealed class ConnectionData
{
	public ConnectionData()
	{
	}

	public XYZ Position;

	public double Angle = 0.0;

	public LineLayouts.WallSide Side = default(LineLayouts.WallSide);
}
