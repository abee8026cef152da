/*
 * Builds a floor or footprint roof from boundary curve loops, after passing each loop through a
 * curve simplifier. Create records the document and options in fields that the helpers read, so it
 * must run before any of them. Each loop is tessellated into points and simplified. It is then
 * normalized by drawing it as a temporary filled region and reading back that region's boundaries.
 * Any failure along the way keeps the loop's original curves. The element type named in the
 * options decides whether a floor, a roof or null is returned.
 */
using Autodesk.Revit.DB;

using RevitFloorHoleCaps.Entities.CurveSimplifierNS;
using RevitFloorHoleCaps.Entities.FloorCreatorNS;
using RevitFloorHoleCaps.Entities.Holes;

using System.Collections.Generic;
using System.Linq;

using View = Autodesk.Revit.DB.View;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

sealed class FloorHoleCapsElementCreator : IElementCreator {
	readonly ICurveSimplifier curveSimplifier;
	FloorHoleCapsCreationOptions floorOptions;

	readonly FeatureFlags featureFlags;
	Document document;
	public FloorHoleCapsElementCreator(ICurveSimplifier curveSimplifier, FeatureFlags featureFlags) {
		this.curveSimplifier = curveSimplifier;
		this.featureFlags = featureFlags;
	}
	public HostObject Create(Document document, IList<CurveLoop> curveLoops, FloorHoleCapsCreationOptions floorOptions) {
		this.document = document;
		this.floorOptions = floorOptions;

		curveLoops = SimplifyCurveLoopsIfNeeded(curveLoops);

		var elementType = this.document.GetElement(floorOptions.TypeId);

		// Any type other than FloorType or RoofType, including a missing element, yields null.
		return elementType switch
		{
			FloorType _ => CreateFloor(curveLoops, floorOptions),
			RoofType _ => CreateRoof(curveLoops, floorOptions),
			_ => null
		};
	}
	HostObject CreateRoof(IList<CurveLoop> curveLoops, FloorHoleCapsCreationOptions floorOptions) {
		var curveArray = new CurveArray();
		// All loops are merged into one CurveArray, so inner loops become part of the same
		// footprint.
		foreach (var curve in curveLoops.SelectMany(curveLoop => curveLoop).ToList())
			curveArray.Append(curve);

		var thisLevel = this.document.GetElement(floorOptions.LevelId) as Level;
		var roofType = this.document.GetElement(floorOptions.TypeId) as RoofType;
		var footprint = document.Create.NewFootPrintRoof(curveArray, thisLevel, roofType, out _);

		// Unlike the floor path, this does not check whether the parameter exists before setting
		// it.
		footprint.get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM).Set(floorOptions.OffsetFromLevel);

		return footprint;
	}
	Floor CreateFloor(IList<CurveLoop> curveLoops, FloorHoleCapsCreationOptions floorOptions) {
		var curveArray = new CurveArray();
		// Only the first loop becomes the floor boundary; later loops are not used.
		curveLoops.First().ToList().ForEach(curveArray.Append);

		var floor = this.document.Create.NewFloor(curveArray,
			this.document.GetElement(floorOptions.TypeId) as FloorType,
			this.document.GetElement(floorOptions.LevelId) as Level, false);

		var param = floor.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
		param?.Set(floorOptions.OffsetFromLevel);

		return floor;
	}

	IList<CurveLoop> SimplifyCurveLoopsIfNeeded(IList<CurveLoop> curveLoops)
		=> curveLoops.Select(SelectCurves).Select(CurveLoop.Create).ToList();

	IList<Curve> SimplifyCurvesIfNeeded(List<Curve> curves) {
		IList<XYZ> points = GetPointsFromCurves(curves);

		IList<Curve> simplifiedCurves = curveSimplifier.Simplify(this.document, points);
		// When the simplifier returns nothing, the loop keeps its original curves.
		if (simplifiedCurves.Any() == false)
			return curves;

		// A single unbound arc is a full circle. It is split into two bound halves, 0 to π and π
		// to 2π, in the XY plane at the arc's center.
		if (simplifiedCurves.Count == 1)
			if (simplifiedCurves[0] is Arc arc)
				if (arc.IsBound == false)
					simplifiedCurves = GetCurvesFromArc(arc);

		var calculatedCurves = GetBoundariesFromCurves(simplifiedCurves);
		if (calculatedCurves.Any() == false)
			return curves;

		return calculatedCurves;
	}

	/// <summary>
	/// For example, lines A→B and B→C tessellate to [A,B] and [B,C]. Dropping each last point gives
	/// A,B, and appending the last curve's end gives A,B,C with no duplicated joints.
	/// </summary>
	IList<XYZ> GetPointsFromCurves(List<Curve> curves) {
		var points = curves.SelectMany(SelectPoints).ToList();
		points.Add(curves.Last().GetEndPoint(1));
		return points;
	}
	IEnumerable<XYZ> SelectPoints(Curve curve) {
		IList<XYZ> lists = curve.Tessellate();
		return lists.ToList().GetRange(0, lists.Count - 1).ToList();
	}

	IList<Curve> GetCurvesFromArc(Arc arc) {
		XYZ center = arc.Center;
		double radius = arc.Radius;
		return new List<Curve> {
			Arc.Create(center, radius, 0, System.Math.PI, XYZ.BasisX, XYZ.BasisY),
			Arc.Create(center, radius, System.Math.PI, 2 * System.Math.PI, XYZ.BasisX, XYZ.BasisY)
		};
	}
	IList<Curve> GetBoundariesFromCurves(IList<Curve> curves) {
		try
        {
            // If any step throws, such as building the loop or the region, the catch returns an
            // empty list and the caller falls back to the original curves.
            List<CurveLoop> curveLoops = new List<CurveLoop> { CurveLoop.Create(curves) };
            (var view, var createdView) = GetView();
            var filledRegionType = GetFilledRegionElement();

            var filledRegion = FilledRegion.Create(this.document, filledRegionType.Id, view.Id, curveLoops);

            // Regenerates so the new region's boundaries are computed before they are read.
            this.document.Regenerate();
            var boundaries = filledRegion.GetBoundaries();
            // The region and any view created for it are deleted, leaving only the computed
            // curves.
            this.document.Delete(filledRegion.Id);
            if (createdView) this.document.Delete(view.Id);

            var newCurves = boundaries.SelectMany(boundary => boundary).ToList();

            return newCurves;
        }

        catch
        {
            return new List<Curve>();
        }
	}
	(View view, bool createdView) GetView() {
		var result = GetCurrentView();
		if (result.view == null)
			return CreateAndGetView();

		return result;
	}
	(View view, bool createdView) GetCurrentView() {
		// Picks the first view tied to any level, not necessarily the level in the options.
		var findedView = new FilteredElementCollector(this.document).OfClass(typeof(View))
			.Cast<View>()
			.FirstOrDefault(view => view.GenLevel != null);
		return (findedView, false);
	}
	(View view, bool createdView) CreateAndGetView() {
		var viewfamily = new FilteredElementCollector(this.document)
					.OfClass(typeof(ViewFamilyType))
					.Cast<ViewFamilyType>()
					.FirstOrDefault(v => v.ViewFamily == ViewFamily.FloorPlan);

		// Created on the options' level. The true flag tells GetBoundariesFromCurves to delete it
		// afterwards.
		var newView = ViewPlan.Create(this.document, viewfamily.Id, this.floorOptions.LevelId) as View;

		return (newView, true);
	}
	Element GetFilledRegionElement()
		=> new FilteredElementCollector(this.document).OfClass(typeof(FilledRegionType)).FirstElement();
	IList<Curve> SelectCurves(CurveLoop curveLoop)
		=> SimplifyCurvesIfNeeded(curveLoop.ToList());
}
