/*
 * Fits a corner curve to a polyline of Revit points. BuildCurve checks the settings and then does
 * one of two things: it fillets the corner with a circular arc of the given radius, or, when
 * spirals are requested, it asks the BralaVik inscribed-curve library for its pieces and fuses
 * them into one Hermite spline. The arc path offsets the first and last segments by the radius,
 * intersects the offsets to find the centre, and projects that centre back onto the segments to
 * get the tangent points. Geometry failures inside the try blocks come back as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Entities.PreviewCurveDrawerNS.DrawersNS.PreviewDrawerInstanceFactoryNS.Instances.EnvCurves;
using CurveDrawerNS.Misc;
using BralaVik.Curves.Spirals.InscribedCurves;
using g3;
using Line = Autodesk.Revit.DB.Line;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal static class CurveBuilder
{
	/// <summary>
	/// Mutable and shared by every method here. Segments and corner-to-tangent lines shorter than
	/// this are dropped, and disabled or shorter spiral lengths are raised to it.
	/// </summary>
	public static double Tolerance = 0.0026;

	/// <summary>
	/// Создает кривую по точкам.
	/// </summary>
	/// <param name="pointsList">Коллекция точек.</param>
	/// <param name="settings">Настройки контурного штриха.</param>
	/// <returns>Построенная кривая.</returns>
	public static Curve BuildCurve(IList<XYZ> pointsList, CurveSettings settings)
	{
		// A call needs at least three points, plus options with CreateArc set and a positive
		// Radius; otherwise it returns null before any geometry work.
		if (pointsList.Count < 3 || settings?.InscribedCreationOptions is null || !(settings.InscribedCreationOptions.CreateArc &&
		                                                                            settings.InscribedCreationOptions.Radius > 0))
			return null;
		Curve outputCurve = null;
		// The plain arc is chosen when the type is Arc or when neither spiral would have length.
		// For example, CreateSpiralIn true with SpiralLengthIn 0 and CreateSpiralOut false still
		// gives an arc. Because && binds tighter than ||, both spiral conditions must hold
		// together.
		if (settings.CurveType.Equals(AssociatedSpiralType.Arc) ||
		    (!settings.InscribedCreationOptions.CreateSpiralIn || settings.InscribedCreationOptions.SpiralLengthIn.Equals(0)) &&
		    (!settings.InscribedCreationOptions.CreateSpiralOut || settings.InscribedCreationOptions.SpiralLengthOut.Equals(0)))
		{
			// The out lists are discarded; only the arc is returned.
			outputCurve = CreateArcByPointsCollection(pointsList, settings.InscribedCreationOptions.Radius,
				                                out var listLines, out _, out _);
		}
		else if (!settings.CurveType.Equals(AssociatedSpiralType.Various))
		{
			outputCurve = CreateVariousAssociatedLineByPoints(pointsList, settings);
		}

		return outputCurve;
	}

	/// <summary>
	/// Evaluates the implicit line equation in XY only, ignoring Z; the sign is minus the Z of
	/// direction × (point − start). For a line from (0,0) to (1,0), point (0,−1) gives 1 &gt; 0, so
	/// true, while (0,1) gives −1, so false. Points on the line give false.
	/// </summary>
	static bool ArePointsLeftFromLine(Line line, XYZ point)
	{
		var x1 = line.GetEndPoint(0).X;
		var y1 = line.GetEndPoint(0).Y;

		var x2 = line.GetEndPoint(1).X;
		var y2 = line.GetEndPoint(1).Y;

		var kk = y2 - y1;
		var bb = x1 - x2;
		var bias = x2*y1 - x1*y2;
			
		bool result = kk * point.X + bb * point.Y + bias > 0.0;
		return result;
	}

	/// <summary>
	/// Строит дугу по точкам
	/// </summary>
	/// <param name="pointsList">Список точек</param>
	/// <param name="radius">Радиус</param>
	/// <param name="listLines">Список линий - полилиний</param>
	/// <param name="listCenters">Коллекция точек центров</param>
	/// <param name="listAdditionalLines">Дополнительные линии контурного штриха</param>
	static Arc CreateArcByPointsCollection(IList<XYZ> pointsList, double radius, out List<Line> listLines, out List<XYZ>
		                                       listCenters, out List<Line> listAdditionalLines)
	{
		listLines = new List<Line>();
		listCenters = new List<XYZ>();
		listAdditionalLines = new List<Line>();
		
		if(radius.Equals(0.0) || pointsList.Count < 3) return null;
		
		var localListLines = new List<Line>();
		// Consecutive points closer than Tolerance produce no segment, so duplicate points
		// collapse; listLines reports the kept segments.
		for (var i = 0; i < pointsList.Count - 1; i++)
        {
			if (pointsList[i].DistanceTo(pointsList[i + 1]) >= Tolerance)
				localListLines.Add(Line.CreateBound(pointsList[i], pointsList[i + 1]));
		}
		
		listLines = localListLines;
		
		// Parallel or opposite first and last segments have no finite fillet centre, so no arc is
		// built. Directions pass through RoundTo(6) before the comparison.
		if(localListLines.First().Direction.RoundTo(6).IsAlmostEqualTo(localListLines.Last().Direction.RoundTo(6)) 
          || localListLines.First().Direction.RoundTo(6).IsAlmostEqualTo(localListLines.Last().Direction.RoundTo(6).Negate())) 
          return null;
		
		Arc arc = null;
		try
		{
			var point1 = localListLines.First().GetEndPoint(0);
			var point2 = localListLines.First().GetEndPoint(1);
			var point3 = localListLines.Last().GetEndPoint(1);

			var normal1 = point2.Subtract(point1).Normalize();
			var normal2 = point3.Subtract(point1).Normalize();

			// The plane is spanned by the first segment and the chord to the last point. Flipping
			// its normal to non-negative Z fixes the orientation of the cross products below.
			var normalToPlaneForArc = normal1.CrossProduct(normal2).Normalize();

			if (normalToPlaneForArc.Z < 0) normalToPlaneForArc = normalToPlaneForArc.Negate();

			// Together with the side test, each perpendicular ends up pointing toward the other
			// segment's outer end, inside the corner. For example, with a first segment along +X
			// and the last point at negative Y, dir × (0,0,1) = (0,−1,0) is kept.
			var normalPoint1InLine1 = localListLines.First().Direction.CrossProduct(normalToPlaneForArc);
			var normalPoint2InLine2 = localListLines.Last().Direction.CrossProduct(normalToPlaneForArc);

			if (!ArePointsLeftFromLine(localListLines.First(), localListLines.Last().GetEndPoint(1)))
				normalPoint1InLine1 = normalPoint1InLine1.Negate();
			if (!ArePointsLeftFromLine(localListLines.Last(), localListLines.First().GetEndPoint(0)))
				normalPoint2InLine2 = normalPoint2InLine2.Negate();

			var point1InLine = localListLines.First().CreateTransformed(Transform.CreateTranslation(normalPoint1InLine1 * radius));
			var point2InLine = localListLines.Last().CreateTransformed(Transform.CreateTranslation(normalPoint2InLine2 * radius));
			
			// The offsets are unbound so they still meet when the intersection lies beyond the
			// segment ends.
			point1InLine.MakeUnbound();
			point2InLine.MakeUnbound();
			
			// The offset lines meet at the point that is radius away from both segments, which is
			// the fillet centre.
			var resPointIntersect = CurveIntersector.GetIntersections(point1InLine, point2InLine).FirstOrDefault();
			if (resPointIntersect is null) return null;

			// Dropping a perpendicular from the centre onto each original bounded segment gives a
			// tangent point; if the foot falls outside the segment, the method returns null.
			var intersectionInLine1 = CurveIntersector.GetIntersections(localListLines.First(), Line.CreateUnbound(resPointIntersect, normalPoint1InLine1.Negate())).FirstOrDefault();
			if (intersectionInLine1 is null) return null;

			var intersectionInLine2 = CurveIntersector.GetIntersections(localListLines.Last(), Line.CreateUnbound(resPointIntersect, normalPoint2InLine2.Negate())).FirstOrDefault();
			if (intersectionInLine2 is null) return null;

			var midpointInLine = intersectionInLine1.Add(intersectionInLine2).Multiply(0.5);

			// This is the third point for Arc.Create: the circle point toward the tangent points'
			// midpoint, which selects the short arc inside the corner.
			var arcEndPoint = resPointIntersect + midpointInLine.Subtract(resPointIntersect).Normalize()*radius;

			// The arc is assigned before the extra lines are built, so a later exception still
			// returns it, with partly filled out lists.
			arc = Arc.Create(intersectionInLine1, intersectionInLine2, arcEndPoint);
			// The extra lines link the first segment's end (the corner when there are two
			// segments) to each tangent point; each is skipped when shorter than Tolerance.
			if (localListLines.First().GetEndPoint(1).DistanceTo(intersectionInLine1) >= Tolerance)
				listAdditionalLines.Add(Line.CreateBound(localListLines.First().GetEndPoint(1), intersectionInLine1));
			if (localListLines.First().GetEndPoint(1).DistanceTo(intersectionInLine2) >= Tolerance)
				listAdditionalLines.Add(Line.CreateBound(localListLines.First().GetEndPoint(1), intersectionInLine2));
			// listCenters receives the two tangent points, not the centre.
			listCenters.Add(intersectionInLine1);
			listCenters.Add(intersectionInLine2);
		}
		catch (Exception)
		{
			// ignored
		}

		return arc;
	}

	/// <summary>
	/// Создать составную кривую по точкам
	/// </summary>
	static Curve CreateVariousAssociatedLineByPoints(IList<XYZ> pointsList, CurveSettings settings)
	{	
		if (pointsList.Count < 3 || settings?.InscribedCreationOptions is null) return null;
		// Only the first three points are used, and both of their segments must be at least
		// Tolerance long.
		if (pointsList[0].DistanceTo(pointsList[1]) < Tolerance || pointsList[1].DistanceTo(pointsList[2]) < Tolerance) 
			return null;
		var inscribedData = settings.InscribedCreationOptions;
		
		// inscribedData is the settings' own options object, so these clamps persist in the
		// caller's settings. A disabled spiral becomes a Tolerance-length one rather than zero.
		if(!settings.InscribedCreationOptions.CreateSpiralIn || inscribedData.SpiralLengthIn < Tolerance) inscribedData.SpiralLengthIn = Tolerance;
		if(!settings.InscribedCreationOptions.CreateSpiralOut || inscribedData.SpiralLengthOut < Tolerance) inscribedData.SpiralLengthOut = Tolerance;

		try
		{
			var curves = InscribedCurveCreation.CreateCurves(
				new Segment2d(pointsList[0].ToVector(6), pointsList[1].ToVector(6)),
				new Segment2d(pointsList[1].ToVector(6), pointsList[2].ToVector(6)),
				new InscribedCreationOptions(inscribedData.SpiralType, inscribedData.Radius, 
					                            inscribedData.SpiralLengthIn, inscribedData.SpiralLengthOut));

			// Null pieces are dropped. A single remaining piece is not returned, so the result is
			// null unless at least two pieces exist.
			var revitCurveCollection = curves.Where(x => x != null).Select(x => x.ToRevitCurve()).ToList();
			if (revitCurveCollection.Count > 1) return CreateVariousCurveByCurveCollection(revitCurveCollection);
		}
		catch (Exception)
		{
			// ignored
		}
		return null;
	}
	/// <summary>
	/// Создать кривую по коллекции кривых
	/// </summary>
	static Curve CreateVariousCurveByCurveCollection(List<Curve> curveCollection)
	{
		curveCollection = curveCollection.Where(x => x != null).ToList();
		try
		{
			// Each piece is tessellated and the points are concatenated in order, then passed
			// through DistinctByRounding(2) before fitting.
			var point = from curve in curveCollection from pointCurve in curve.Tessellate() select pointCurve;
			var curvePoints = point.DistinctByRounding(2);
			if (curvePoints.Count < 3) return null;
			// The end tangents come from the first and last chords of the point list, and the
			// non-periodic spline passes through every point.
			var direction = curvePoints[1].Subtract(curvePoints[0]).Normalize();
			var direction2 = curvePoints[curvePoints.Count - 1].Subtract(curvePoints[curvePoints.Count - 2]).Normalize();
			var tangents = new HermiteSplineTangents {StartTangent = direction, EndTangent = direction2};
			var hermiteSpline = HermiteSpline.Create(curvePoints, false, tangents);
			return hermiteSpline;
		}
		catch (Exception)
		{
			// ignored
		}
		return null;
	}
}
