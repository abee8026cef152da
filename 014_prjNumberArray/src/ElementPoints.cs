/*
 * Holds a Revit element together with a start point and an end point.
 */
using Autodesk.Revit.DB;

internal sealed class ElementPoints
{
	public Element Target;

	public XYZ StartPoint;

	public XYZ EndPoint;
}
