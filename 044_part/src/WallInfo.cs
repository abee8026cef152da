/*
 * Captures a wall's location curve, its trimmed curve from the IFC exporter utilities, one
 * WallJoinInfo per end, and both trimmed end points passed through WithZ with 0.0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.IFC;

internal sealed partial class WallInfo
{
	public WallInfo(Autodesk.Revit.DB.Wall wall)
	{
		WallInfo.WallHolder holder = new WallInfo.WallHolder();
		holder.Wall = wall;

		Wall = holder.Wall;
		// The as-cast leaves LocationCurve null when the wall's location is not a curve.
		LocationCurve = (holder.Wall.Location as Autodesk.Revit.DB.LocationCurve);
		TrimmedCurve = ExporterIFCUtils.GetWallTrimmedCurve(holder.Wall);
		// Indices 0 and 1 are mapped through holder.aka, giving a list of exactly two entries in
		// end order.
		Ends = Enumerable.Range(0, 2).Select(new Func<int, WallJoinInfo>(holder.aka)).ToList<WallJoinInfo>();

		Points = new List<Autodesk.Revit.DB.XYZ>
		{
			RevitExtensions.WithZ(TrimmedCurve.GetEndPoint(0), 0.0),
			RevitExtensions.WithZ(TrimmedCurve.GetEndPoint(1), 0.0)
		};
	}

	public Autodesk.Revit.DB.Wall Wall;

	public List<WallJoinInfo> Ends = new List<WallJoinInfo>();

	public Autodesk.Revit.DB.LocationCurve LocationCurve;

	public Autodesk.Revit.DB.Curve TrimmedCurve;

	public List<Autodesk.Revit.DB.XYZ> Points = new List<Autodesk.Revit.DB.XYZ>();

	private sealed partial class WallHolder
	{
		public WallHolder()
		{
		}

		public Autodesk.Revit.DB.Wall Wall;
	}
}
