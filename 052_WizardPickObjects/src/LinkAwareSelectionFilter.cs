/*
 * Provides two helpers for a Revit picking workflow. LinkAwareSelectionFilter wraps another
 * ISelectionFilter. When the host's options enable links, it lets link instances and specially
 * named DirectShapes pass the element stage. On references into a link, it resolves the linked
 * element, records the link and its document, and applies the inner filter plus an optional extra
 * check. PlanarCurveProjector tessellates a curve, splits the pieces where they cross a plane,
 * projects their ends onto that plane along a direction, cuts them at border lines and keeps the
 * pieces whose midpoints lie inside the border polygon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WizardPickObjects.MultiPickObject;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

internal sealed class LinkAwareSelectionFilter : ISelectionFilter {
	private Document document;
	private ISelectionFilter selectionFilter;
	private ApplicationHost host;
	private WizardPickObjects.MultiPickObject.PickProcessorOptions options;
	/// <summary>
	/// LinkDocument and CurrentLink are overwritten by each reference check that hits a link
	/// instance and are not cleared by other checks, so they hold the most recently tested link.
	/// </summary>
	public Document LinkDocument;
	public RevitLinkInstance CurrentLink;

	public LinkAwareSelectionFilter(Document document, ApplicationHost host, ISelectionFilter selectionFilter) {
		this.document = document;
		this.host = host;
		this.selectionFilter = selectionFilter;
		// Options are fetched once; if they are null, links, the extra check and highlighting are
		// all disabled through the null-conditional tests below.
		options = host.GetPickProcessorOptions();
	}

	public bool AllowElement(Element element) {
		// A missing inner filter rejects here, though link instances and named DirectShapes can
		// still pass below.
		bool result = selectionFilter?.AllowElement(element) ?? false;
		
		if (result && options?.AdditionalElementCheck != null) {
			result = options.AdditionalElementCheck(null, element);
		}
		
		if (options?.UseLinks ?? false) {
			// Link instances must pass the element stage so AllowReference can inspect the element
			// inside the link; named DirectShapes pass even if the inner filter or extra check
			// rejected them.
			return result || element is RevitLinkInstance || (element is DirectShape ds && ds.Name.Equals(WizardPickObjectOptions.DirectShapeName));
		}
		
		return result;
	}

	public bool AllowReference(Reference reference, XYZ position) {
		bool result = false;
		Element element = document.GetElement(reference);

		if (options?.UseLinks ?? false) {
			if (element is RevitLinkInstance revitLinkInstance) {
				CurrentLink = revitLinkInstance;
				LinkDocument = revitLinkInstance.GetLinkDocument();
				// LinkedElementId selects the element within the link document; a null link
				// document gives null here, and the next line rejects the reference.
				Element linkedElement = LinkDocument?.GetElement(reference.LinkedElementId);

				if (!(linkedElement?.IsValidObject ?? false)) return false;

				// Rejects references already present in the host's DirectShape correlations,
				// matched either by linked element id or by the reference's host element id.
				if (host?.GetDirectShapesCorrelations()?.Any(elements => elements.linkedElementId == reference.LinkedElementId || elements.directShapeId == reference.ElementId) ?? false) return false;

				// The inner filter sees the linked element and a reference converted with
				// CreateReferenceInLink; the extra check receives the link instance as its first
				// argument, while host elements get null.
				result = selectionFilter?.AllowElement(linkedElement) == true && selectionFilter.AllowReference(reference.CreateReferenceInLink(), position) == true;

				if (result && options?.AdditionalElementCheck != null) {
					result = options.AdditionalElementCheck(revitLinkInstance, linkedElement);
				}
				
				return result;
			}
			
			// Named DirectShapes skip the inner filter, the extra check and the highlighting
			// below.
			if (element is DirectShape ds && ds.Name.Equals(WizardPickObjectOptions.DirectShapeName)) {
				return true;
			}
		}

		result = selectionFilter?.AllowElement(element) == true && selectionFilter.AllowReference(reference, position) == true;
		
		if (result && options?.AdditionalElementCheck != null) {
			result = options.AdditionalElementCheck(null, element);
		}

		// During Tab iteration an accepted element is sent to the host for highlighting:
		// curve-located elements normally, DirectShapes in DirectShape-curve mode, nothing
		// otherwise.
		if (result && options?.IteratingOverElementsByTab == true) {
			if (!options.UseDirectShapeCurvesIterating && element.Location is LocationCurve) {
				host?.SetHighlightedElement(element);
			}
			else if (options.UseDirectShapeCurvesIterating && element is DirectShape) {
				host?.SetHighlightedElement(element);
			}
		}

		return result;
	}
}

internal sealed class PlanarCurveProjector
{
	private readonly Transform planeTransform;
	private readonly IList<Line> borderLines;
	private readonly bool doNotBreakByBorders;
	/// <summary>
	/// Plane-local first endpoints of each border line, in list order, forming the polygon for
	/// IsInsideBorders.
	/// </summary>
	private readonly XYZ[] localBorderPoints;

	public PlanarCurveProjector(Plane plane, IList<Line> wallLines, bool DoNotBreakByBorders = false)
	{
		borderLines = wallLines;
		doNotBreakByBorders = DoNotBreakByBorders;
		// Must be set before localBorderPoints, because ToLocal uses it.
		planeTransform = CreatePlaneTransform(plane);
		localBorderPoints = wallLines.Select(r => r.GetEndPoint(0)).Select(ToLocal).ToArray();
	}

	private Transform CreatePlaneTransform(Plane wallPlane)
	{
		Transform identity = Transform.Identity;
		identity.Origin = wallPlane.Origin;
		identity.BasisX = wallPlane.XVec.Normalize();
		identity.BasisY = wallPlane.YVec.Normalize();
		// Normalized axes make the inverse transform give local Z as the signed distance from the
		// plane.
		identity.BasisZ = wallPlane.Normal.Normalize();
		return identity;
	}

	/// <summary>
	/// Do break curve into lines by the plane and by border lines, keeping the parts inside the borders.
	/// </summary>
	/// <param name="curve"> Wall line </param>
	/// <param name="averageWallHeight"> Direction along which line ends are projected onto the plane </param>
	public IList<Curve> SplitAndFilterCurves(Curve curve, XYZ averageWallHeight)
	{
		// Lines in these stages stay in model coordinates; plane-local coordinates are used only
		// for the border polygon and the inside test.
		IList<Line> localLine = TessellateToLines(curve);
		IList<Line> localLines = SplitLinesByPlane(localLine);
		IList<Line> currentCurveLines = ClipLinesToPlane(localLines, averageWallHeight);
		IList<Line> curveParts = SplitLinesByBorders(currentCurveLines);
		return curveParts.Where(IsInsideBorders).Cast<Curve>().ToList();
	}

	private IList<Line> SplitLinesByPlane(IList<Line> localLine) {
		return localLine.SelectMany(SplitLineByPlane).ToList();
	}

	private IList<Line> SplitLineByPlane(Line localCurveLine) {
		XYZ intersectionPoint = GetPlaneIntersection(localCurveLine);
		
		if (intersectionPoint == null) {
			return new List<Line> {localCurveLine};
		}

		List<Line> result = new List<Line>();

		// Pieces shorter than the fixed tolerance are dropped, so a crossing at an endpoint yields
		// one line rather than a degenerate one.
		if (localCurveLine.GetEndPoint(0).DistanceTo(intersectionPoint) > 0.0032808398950131233) {
			result.Add(Line.CreateBound(localCurveLine.GetEndPoint(0), intersectionPoint));
		}

		if (localCurveLine.GetEndPoint(1).DistanceTo(intersectionPoint) > 0.0032808398950131233) {
			result.Add(Line.CreateBound(intersectionPoint, localCurveLine.GetEndPoint(1)));
		}
		
		return result;
	}

	private XYZ GetPlaneIntersection(Line localCurveLine) {
		XYZ plainNormal = planeTransform.BasisZ;
		XYZ origin = planeTransform.Origin;
		XYZ rayStart = localCurveLine.GetEndPoint(0);
		XYZ rayDirection = (localCurveLine.GetEndPoint(1) - rayStart).Normalize();
		
		// Lines nearly parallel to the plane have no single crossing and are kept whole.
		if (Math.Abs(plainNormal.DotProduct(rayDirection)) < 0.00001) {
			return null;
		}

		// Solves n·(start + t·d) = n·origin; d is a unit vector, so t is a distance within [0,
		// Length]. Example: start z=-2, end z=3, plane z=0 gives t=2 on a 5-long line.
		double param = (plainNormal.DotProduct(origin) - plainNormal.DotProduct(rayStart)) / plainNormal.DotProduct(rayDirection);
		
		if (param < 0 || param > localCurveLine.Length) {
			return null;
		}

		return rayStart + param * rayDirection;
	}

	private bool IsInsideBorders(Line workingLine) {
		// The midpoint is tested in plane coordinates; only X and Y count. Without border points
		// every piece is kept.
		XYZ origin = planeTransform.Inverse.OfPoint((workingLine.GetEndPoint(0) + workingLine.GetEndPoint(1)) * 0.5);
		XYZ[] array = localBorderPoints;

		if (!CollectionHelper.HasItems(array)) {
			return true;
		}

		return IsPointInPolygon(array, origin);
	}

	private bool IsPointInPolygon(XYZ[] poly, XYZ point) {
		bool c = false;
		int num = poly.Length - 1;
		
		for (int i = 0; i < poly.Length; num = i++) {
			// Even-odd test: for each edge straddling the point's Y, the X where the edge meets
			// that Y is found, and each crossing left of the point toggles c. For a unit square
			// and point (0.5,0.5), only the left edge (x=0) toggles, so the point is inside.
			if ((poly[i].Y < point.Y && poly[num].Y >= point.Y || poly[num].Y < point.Y && poly[i].Y >= point.Y) && poly[i].X + (point.Y - poly[i].Y) / (poly[num].Y - poly[i].Y) * (poly[num].X - poly[i].X) < point.X) {
				c = !c;
			}
		}

		return c;
	}

	private IList<Line> SplitLinesByBorders(IList<Line> localLines) {
		if (!borderLines.Any()) {
			return localLines;
		}
		
		return localLines.SelectMany(SplitLineByBorders).ToList();
	}

	private IList<Line> SplitLineByBorders(Line localCurveLine) {
		List<XYZ> bordersIntersectionPoints = new List<XYZ>();

		foreach (Line borderLine in borderLines) {
			bool intersects = GeometryHelper.TryGetIntersection(localCurveLine, borderLine, out XYZ intersectionPoint, 1E-06);

			if (intersects) {
				bordersIntersectionPoints.Add(intersectionPoint);
			}
		}

		if (!CollectionHelper.HasItems(bordersIntersectionPoints)) {
			return new List<Line> {localCurveLine};
		}

		// Crossings are sorted by parameter along the line, then the endpoints are added so that
		// consecutive pairs form adjacent pieces; gaps below the tolerance are skipped.
		List<XYZ> list2 = (from x in bordersIntersectionPoints
			orderby localCurveLine.Project(x).Parameter
			select x).ToList();

		list2.Insert(0, localCurveLine.GetEndPoint(0));
		list2.Add(localCurveLine.GetEndPoint(1));

		List<Line> source = new List<Line>();

		for (int j = 0; j < list2.Count - 1; j++) {
			XYZ xyz = list2[j];
			XYZ xyz2 = list2[j + 1];

			if (xyz.DistanceTo(xyz2) < 0.0032808398950131233) {
				continue;
			}

			source.Add(Line.CreateBound(xyz, xyz2));
		}

		return source;
	}

	private IList<Line> ClipLinesToPlane(IList<Line> localLines, XYZ averageWallHeight) {
		return localLines
			.Select(x => ClipLineToPlane(x, averageWallHeight))
			.Where(x => x != null)
			.ToList();
	}

	private Line ClipLineToPlane(Line localCurveLine, XYZ averageWallHeight) {
		XYZ[] projectedPoints = new XYZ[]
		{
			localCurveLine.GetEndPoint(0),
			localCurveLine.GetEndPoint(1)
		}.Select(x => GetRayPlaneIntersection(x, averageWallHeight)).Where(x => x != null).ToArray();

		// If either endpoint fails to project, the line is dropped rather than shortened.
		if (projectedPoints.Length != 2) {
			return null;
		}

		if (projectedPoints[0].DistanceTo(projectedPoints[1]) < 0.0032808398950131233) {
			return null;
		}
		
		return Line.CreateBound(projectedPoints[0], projectedPoints[1]);
	}

	private XYZ GetRayPlaneIntersection(XYZ startPoint, XYZ direction) {
		Line rayLine = Line.CreateBound(startPoint, startPoint + direction.Normalize() * 1E+06);
		double rayLineStartZ = planeTransform.Inverse.OfPoint(rayLine.GetEndPoint(0)).Z;
		double rayLineEndZ = planeTransform.Inverse.OfPoint(rayLine.GetEndPoint(1)).Z;
		// Fraction along the 1E+06 ray where local Z reaches zero. Example: local Z of 2 at the
		// start and -999998 at the end gives 2E-06, which is 2 units along the direction.
		double num = (0.0 - rayLineStartZ) / (rayLineEndZ - rayLineStartZ);
		
		// A negative fraction means the plane is behind the start; it is kept only when
		// doNotBreakByBorders is set, projecting backwards.
		if (!doNotBreakByBorders && num < 0) {
			return null;
		}
		
		return rayLine.Origin + num * rayLine.Direction.Normalize() * rayLine.Length;
	}

	private IList<Line> TessellateToLines(Curve curve)
	{
		List<Line> list = new List<Line>();
		XYZ[] array = curve.Tessellate().ToArray();
		
		for (int i = 0; i < array.Length - 1; i++)
		{
			XYZ xyz = array[i];
			XYZ xyz2 = array[i + 1];

			// Skips tessellation points closer than the tolerance, because Line.CreateBound
			// rejects very short lines; a straight input gives one line.
			if (xyz.DistanceTo(xyz2) < 0.0032808398950131233) {
				continue;
			}
			
			list.Add(Line.CreateBound(xyz, xyz2));
		}

		return list;
	}

	private XYZ ToLocal(XYZ xyz)
	{
		return planeTransform.Inverse.OfPoint(xyz);
	}
}
