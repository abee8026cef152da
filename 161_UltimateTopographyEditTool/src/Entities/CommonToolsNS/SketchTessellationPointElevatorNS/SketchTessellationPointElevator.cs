/*
 * Tessellates each sketch curve into points, asks the points aligner for an elevation for each
 * point against the reference top faces, and keeps only the points that got one. GetPoints reads
 * the curve edge condition from the current properties into a field before tessellating, and arc
 * tessellation then depends on that field.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchTessellationPointElevatorNS;

internal class SketchTessellationPointElevator : ISketchTessellationPointElevator
{
	private readonly IPropertiesManager _propertiesManager;

	private readonly IPointsAligner _pointsAligner;

	private int _curveEdgeCondition;

	public SketchTessellationPointElevator(IPropertiesManager propertiesManager, IPointsAligner pointsAligner)
	{
		_propertiesManager = propertiesManager;
		_pointsAligner = pointsAligner;
	}

	public IList<XYZ> GetPoints(ReferenceGeometry referenceGeometry)
	{
		if (!referenceGeometry.TopFaces.Any())
		{
			return new List<XYZ>();
		}
		_curveEdgeCondition = _propertiesManager.GetCurrentProperties().CurveEdgeCondition;
		IList<XYZ> list = TessellateCurves(referenceGeometry.SketchCurves);
		if (!list.Any())
		{
			return new List<XYZ>();
		}
		IList<double?> elevations = _pointsAligner.Align(list, referenceGeometry.TopFaces);
		// Elevations match the tessellated points by index; a null elevation turns its point into
		// null, and the Where step drops it.
		return list.Select((XYZ s, int index) => (!elevations[index].HasValue) ? null : s.SetElevation(elevations[index].Value))
			.Where((XYZ x) => x != null)
			.ToList();
	}

	private IList<XYZ> TessellateCurves(IList<Curve> curves)
	{
		return curves.SelectMany(TessellateCurve).ToList();
	}

	private IEnumerable<XYZ> TessellateCurve(Curve curve)
	{
		if (!(curve is Arc arc))
		{
			return curve.Tessellate();
		}
		return TesselateArc(arc);
	}

	private IEnumerable<XYZ> TesselateArc(Arc arc)
	{
		// Arcs give no points unless the condition equals ConstantTable.GetValue(4); other curves
		// are always tessellated.
		if (_curveEdgeCondition != ConstantTable.GetValue(4))
		{
			IList<XYZ> list = new List<XYZ>();
			return list;
		}
		return arc.Tessellate();
	}
}
