/*
 * A Revit updater that assigns topography points to Toposolids newly added to the document.
 * Execute splits the added toposolids by whether the data store holds plane data for them. Those
 * with data have their surface points projected through that data and stored with their edge
 * points. The rest are grouped by the associated toposolid id from the filter provider, and the
 * existing toposolid is added to its group when it is in the document. Each group shares one set
 * of shape vertices and support points, flattened to the first member's sketch plane height. Each
 * member keeps only the points the trimmer does not return for its own sketch curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToposolidUpdater : TopographyUpdater
{
	private readonly IToposolidDataStore dataStore;

	private readonly IFilterProvider filterProvider;

	private readonly ITopographyPointSource pointSource;

	private readonly IRTreeXYZComparer xyzComparer;

	private Document document;

	private readonly IToposolidFactory toposolidFactory;

	private readonly IPointListTrimmer pointTrimmer;

	/// <summary>
	/// The updater id is built from a resolved string, so each instance reports the same Guid.
	/// </summary>
	protected override Guid UpdaterGuid => new Guid(StringResolver.Lookup2(-1193637404));

	public override FeatureType Feature => FeatureType.None;

	public override global::Controls.UpdaterKind Type => global::Controls.UpdaterKind.NewToposolidUpdater;

	public override ChangePriority GetChangePriority()
	{
		return ChangePriority.Views;
	}

	public override string GetUpdaterName()
	{
		return base.GetUpdaterName() + StringResolver.Lookup2(-1193637415);
	}

	public override string GetAdditionalInformation()
	{
		return StringResolver.Lookup2(-1193637469);
	}

	public override void Execute(UpdaterData data)
	{
		// Suspended or disabled updaters leave the change untouched, and the document field is not
		// refreshed.
		if (IsSuspended())
		{
			return;
		}
		if (!IsEnabled())
		{
			return;
		}
		document = data.GetDocument();
		// Added ids that resolve to anything other than a Toposolid are dropped here.
		List<Toposolid> list = (from x in data.GetAddedElementIds().Select(document.GetElement)
			where x is Toposolid
			select x).Cast<Toposolid>().ToList();
		IList<Toposolid> list2 = FilterNewElements(list);
		// Toposolids without plane data in the data store, handled by grouping on their associated
		// id.
		List<Toposolid> list3 = list.Except(list2).ToList();
		ProcessNewToposolidAssociateTopography(list2);
		ProcessNewToposolidWithoutAssociateTopography(list3);
	}

	private void ProcessNewToposolidAssociateTopography(IList<Toposolid> toposolids)
	{
		foreach (Toposolid toposolid in toposolids)
		{
			filterProvider.AddFilter(toposolid);
			PlaneTransformer entityExtraData = GetExtraDataAssociatedByEntityId(toposolid);
			IList<XYZ> list = pointSource.GetSurfacePoints(toposolid);
			// Each surface point is projected through the toposolid's stored plane data; the
			// projected list, the original list and the edge points are all stored together.
			List<XYZ> list2 = (from x in list
				select entityExtraData.ProjectPoint(x)).ToList();
			IList<XYZ> list3 = pointSource.GetEdgePoints(toposolid);
			pointSource.SetPoints(toposolid, list2, list, list3);
		}
	}

	private void ProcessNewToposolidWithoutAssociateTopography(List<Toposolid> toposolids)
	{
		// Toposolids whose associated id is null are left out entirely.
		foreach (IGrouping<string, Toposolid> item in (from x in toposolids.GroupBy(GetAssociatedToposolidId)
			where x.Key != null
			select x).ToList())
		{
			Toposolid existingTopo = document.GetElement(item.Key) as Toposolid;
			// The existing toposolid, when present in this document, is appended so it is processed
			// and filtered together with its copies.
			ProcessDuplicatedAssociatedToposolids((existingTopo != null ? item.Append(existingTopo) : item).ToList());
		}
	}

	private void ProcessDuplicatedAssociatedToposolids(IList<Toposolid> newUsingSameToposolid)
	{
		// Shape vertices come from every toposolid in the group, but support points and the
		// flattening height come only from the first one.
		IList<XYZ> pointsDisruptsExistingTopography = GetPointsDisruptsExistingTopography(newUsingSameToposolid);
		IList<XYZ> allSupportPoints = GetSupportPoints(newUsingSameToposolid.First());
		IList<XYZ> allPoints = CombinePoints(pointsDisruptsExistingTopography, allSupportPoints);
		double floorLevel = GetCurrentFloorLevel(newUsingSameToposolid.First());
		// Keys are the combined points moved to the floor level at unchanged X and Y, and values
		// are the original 3D points. For example, with a floor level of 3, the point (1, 2, 7.5)
		// is keyed by (1, 2, 3).
		Dictionary<XYZ, XYZ> originalSupportPointsMapping = allPoints.ToDictionary((XYZ x) => new XYZ(x.X, x.Y, floorLevel), (XYZ x) => x);
		foreach (Toposolid item in newUsingSameToposolid)
		{
			ProcessTopographyUsingSamePoints(item, originalSupportPointsMapping);
			RemoveExistingExtraData(item);
		}
	}

	/// <summary>
	/// Only registers the toposolid with the filter provider, after its points have been set.
	/// </summary>
	private void RemoveExistingExtraData(Toposolid toposolid)
	{
		filterProvider.AddFilter(toposolid);
	}

	/// <summary>
	/// Height of the toposolid's sketch plane origin, which is different from GetFloorLevel's
	/// level-plus-offset height.
	/// </summary>
	private double GetCurrentFloorLevel(Toposolid toposolid)
	{
		return (document.GetElement(toposolid.SketchId) as Sketch).SketchPlane.GetPlane().Origin.Z;
	}

	private void ProcessTopographyUsingSamePoints(Toposolid currentToposolid, Dictionary<XYZ, XYZ> originalSupportPointsMapping)
	{
		IList<CurveElement> sketchCurveElements = GeomUtils.GetSketchCurveElements(document.GetElement(currentToposolid.SketchId) as Sketch);
		double floorLevel = GetFloorLevel(currentToposolid);
		PlaneTransformer planeTransformer = toposolidFactory.CreateToposolid(sketchCurveElements, floorLevel);
		planeTransformer.Initialize();
		List<XYZ> allCurrentSupportPoints = originalSupportPointsMapping.Select((KeyValuePair<XYZ, XYZ> x) => x.Key).ToList();
		// The points the trimmer returns for this toposolid's sketch curves are removed below.
		// Only the remaining flattened points are mapped back to their original 3D positions and
		// then transformed by this toposolid's plane.
		IList<XYZ> duplicatedSupportPoints = pointTrimmer.TrimPoints(allCurrentSupportPoints, sketchCurveElements.Select((CurveElement x) => x.GeometryCurve).ToList());
		List<XYZ> duplicatedManualSupportPoints = (from x in allCurrentSupportPoints.Except(duplicatedSupportPoints).ToList()
			select originalSupportPointsMapping[x]).ToList();
		List<XYZ> usingPointsAsIs = (from x in duplicatedManualSupportPoints
			select planeTransformer.TransformPoint(x)).ToList();
		// No edge points are stored for toposolids processed this way.
		pointSource.SetPoints(currentToposolid, duplicatedManualSupportPoints, usingPointsAsIs, new List<XYZ>());
	}

	/// <summary>
	/// Level project elevation plus the height-above-level parameter; a missing level or parameter
	/// counts as 0. For example, a level at 10 with an offset of 2.5 gives 12.5.
	/// </summary>
	private double GetFloorLevel(Toposolid toposolid)
	{
		Level level = toposolid.Document.GetElement(toposolid.LevelId) as Level;
		double valueOrDefault = level?.ProjectElevation ?? 0.0;
		double num = toposolid.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM)?.AsDouble() ?? 0.0;
		return valueOrDefault + num;
	}

	private IList<XYZ> CombinePoints(IList<XYZ> pointsDisruptsExistingTopography, IList<XYZ> allSupportPoints)
	{
		List<XYZ> list = pointsDisruptsExistingTopography.Concat(allSupportPoints).ToList();
		// Points closer together than the application's short-curve tolerance are reduced to a
		// single point by the comparer.
		return xyzComparer.InitialiseAndDistinct(list, document.Application.ShortCurveTolerance, true);
	}

	private IList<XYZ> GetSupportPoints(Toposolid toposolid)
	{
		return pointSource.GetAllSupportPoints(toposolid);
	}

	private IList<XYZ> GetPointsDisruptsExistingTopography(IList<Toposolid> toposolids)
	{
		return toposolids.SelectMany<Toposolid, XYZ>(_pointsQueryer).ToList();
	}

	private IList<XYZ> _pointsQueryer(Toposolid toposolid)
	{
		using SlabShapeEditor slabShapeEditor = toposolid.GetSlabShapeEditor();
		// A toposolid with shape editing off is switched on and the document is regenerated so its
		// vertices can be read.
		if (!slabShapeEditor.IsEnabled)
		{
			slabShapeEditor.Enable();
			document.Regenerate();
		}
		return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select((SlabShapeVertex x) => x.Position).ToList();
	}

	private IList<Toposolid> FilterNewElements(List<Toposolid> addedElements)
	{
		return addedElements.Where(_isAssociatedWithTopography).ToList();
	}

	/// <summary>
	/// A toposolid counts as associated when the data store returns plane data for it.
	/// </summary>
	private bool _isAssociatedWithTopography(Toposolid toposolid)
	{
		return GetExtraDataAssociatedByEntityId(toposolid) != null;
	}

	private PlaneTransformer GetExtraDataAssociatedByEntityId(Toposolid toposolid)
	{
		return dataStore.GetToposolidData(toposolid);
	}

	private string GetAssociatedToposolidId(Toposolid toposolid)
	{
		return filterProvider.GetAssociatedToposolidId(toposolid);
	}
}
