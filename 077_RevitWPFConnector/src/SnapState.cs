/*
 * One snap result: screen point, selected index and model location.
 */
using Autodesk.Revit.DB;
using Point = System.Windows.Point;

internal sealed class SnapState
{
	public Point ScreenPoint;

	public int SelectedIndex = -1;

	public XYZ Location = new XYZ();
}
