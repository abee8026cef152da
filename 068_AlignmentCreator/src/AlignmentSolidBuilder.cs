using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.CrossSectionsMode.AlignToEdge.Data;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;

/// <summary>
/// Builds solids along the alignment for the given cross-section. It walks stations 3 units apart
/// and extrudes 100 units, with a 0.001 tolerance.
/// </summary>
internal sealed class AlignmentSolidBuilder
{
    private Document _document;
    private EnvAlignment _horizontalEnvAlignment;
    private AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection _crossSection;
    internal Edge Edge;
    internal Element Element;
    private Transform _intersectTransform = Transform.Identity;
    private double ConstTolerance = 0.001;
    /// <summary>
    /// Null means no station has been chosen yet.
    /// </summary>
    private double? _station;
    private double _stationStep = 3;
    private double _extrusionDistance = 100;
    private CutType _cutType = CutType.SideFaceCut;

    /// <summary>Конструктор</summary>
    /// <param name="document">Активный документ</param>
    /// <param name="inputAlignment">Ось проекта</param>
    /// <param name="selectedCrossSection">Текущий поперечник</param>
    public AlignmentSolidBuilder(Document document, EnvAlignment inputAlignment, AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection selectedCrossSection)
    {
        _document = document;
        _horizontalEnvAlignment = inputAlignment;
        _crossSection = selectedCrossSection;
    }

    /// <summary>
    /// Lets the user pick an edge of an element in the model; Element and Edge take the pick, and
    /// both are null when the pick is cancelled.
    /// </summary>
    public void BackGroundPickObject()
    {
        Element = null;
        Edge = null;
        try
        {
            UIDocument uiDocument = new UIDocument(_document);
            Reference reference = uiDocument.Selection.PickObject(ObjectType.Edge, LocalizationHelper.Translate("Please select an edge"));
            Element = _document.GetElement(reference);
            Edge = Element?.GetGeometryObjectFromReference(reference) as Edge;
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// The align-to-edge profile of the section from the picked edge: Failed without an edge, a
    /// section or a profile.
    /// </summary>
    public OperationResuilt BackGroundPickObject(out CrossProfile newCrossProfile)
    {
        newCrossProfile = null;
        if (Edge == null || _crossSection?.Profile == null || _horizontalEnvAlignment?.Structure == null)
            return OperationResuilt.Failed;
        CurveLoop referenceEdgeLoop = new CurveLoop();
        referenceEdgeLoop.Append(Edge.AsCurve());
        double station = _horizontalEnvAlignment.Structure.GetStationByNormalizatedParameter(_crossSection.NormalizedParameter);
        double offset = _crossSection.Profile.AlignToEdgeSettings?.OffsetFromAlignmentElevation ?? 0;
        newCrossProfile = GetAlignToEdgeProfile(referenceEdgeLoop, _crossSection.Profile.Width, station, offset);
        return newCrossProfile == null ? OperationResuilt.Failed : OperationResuilt.Successed;
    }

    /// <summary>
    /// The section's profile that follows the reference edges: their points within half the width
    /// of the alignment at the station, in the section's frame (X across the alignment, Z the
    /// height over the alignment plus the offset), joined in order across. Null when fewer than
    /// two points are left.
    /// </summary>
    public CrossProfile GetAlignToEdgeProfile(CurveLoop referenceEdgeLoop, double width, double station, double offset)
    {
        if (_horizontalEnvAlignment?.Structure == null || referenceEdgeLoop == null)
            return null;
        XYZ origin = _horizontalEnvAlignment.Structure.GetPointByStation(station, out TrajectoryCurve _, out double normalizedParameter);
        if (origin == null)
            return null;
        XYZ across = _horizontalEnvAlignment.Structure.GetDirectionAtNormalizedParameter(normalizedParameter).Flat(0).Normalize().CrossProduct(XYZ.BasisZ);

        List<XYZ> points = referenceEdgeLoop.SelectMany(curve => curve.Tessellate())
            .Select(p => new XYZ((p - origin).Flat(0).DotProduct(across), 0, p.Z - origin.Z + offset))
            .Where(p => Math.Abs(p.X) <= width / 2 + ConstTolerance)
            .OrderBy(p => p.X).ToList().DistinctByDistance(GeometrySettings.ShortCurveTolerance);
        if (points.Count < 2)
            return null;

        CurveLoop profileLoop = CurveLoop.Create(Enumerable.Range(0, points.Count - 1)
            .Select(i => (Curve)Line.CreateBound(points[i], points[i + 1])).ToList());
        return new CrossProfile
        {
            ProfileLoop = profileLoop,
            Width = profileLoop.GetProjectionWidth(),
            Slope = 0,
            ProfileType = ProfileType.AlignToEdge,
            AlignToEdgeSettings = new AlignToEdgeSettings
            {
                ReferenceEdgeLoop = referenceEdgeLoop,
                CutterEdges = referenceEdgeLoop,
                OffsetFromAlignmentElevation = offset
            }
        };
    }

    /// <summary>
    /// Extrudes the plan footprint of the cutter edges outward past the route end, along the route
    /// direction, up to the end-section plane and at least 1 unit. Its height spans the edges' Z
    /// range plus an offset above and below. Returns null on any failure.
    /// </summary>
    public Solid GetDifferenceBetweenProfileAndAlignment(CurveLoop cutterEdges, double normalizedParameter)
    {
        try
        {
            normalizedParameter = Math.Max(0, Math.Min(1, normalizedParameter));
            XYZ direction = _horizontalEnvAlignment.Structure.GetDirectionAtNormalizedParameter(normalizedParameter).Flat(0);
            // At the start the tangent points into the route, so it is reversed to point outward.
            if (normalizedParameter.Equals(0))
                direction = direction.Negate();
            XYZ origin = _horizontalEnvAlignment.Structure.GetPointByNormalizatedParameter(normalizedParameter, out TrajectoryCurve _);

            List<XYZ> points = cutterEdges.SelectMany(curve => curve.Tessellate()).ToList();
            double minZ = points.Min(p => p.Z) - GeometrySettings.GeometryOffset;
            double maxZ = points.Max(p => p.Z) + GeometrySettings.GeometryOffset;
            points = points.Select(p => p.Flat(0)).DistinctByDistance(GeometrySettings.ShortCurveTolerance);
            if (points.Count < 2)
                return null;

            CurveLoop footprint = CurveLoop.Create(Enumerable.Range(0, points.Count - 1)
                .Select(i => (Curve)Line.CreateBound(points[i], points[i + 1])).ToList()).TranslateToZ(minZ);

            double distance = double.MinValue;
            foreach (XYZ item in footprint.SelectMany(x => x.Tessellate()))
            {
                XYZ intersection = AlignmentCreator.GeometryHelpers.LinePlaneIntersection(item, direction.Negate(), direction, origin);
                if (intersection != null)
                    distance = Math.Max(distance, intersection.DistanceTo(item));
            }
            if (distance.Equals(double.MinValue))
                distance = cutterEdges.GetMaxWidth(true);
            distance = Math.Max(distance, 1);

            // Both open ends of the footprint are extended by the distance and joined by a closing
            // line, so it becomes a closed loop.
            Line line1 = Line.CreateBound(footprint.Last().GetEndPoint(1), footprint.Last().GetEndPoint(1) + direction * distance);
            Curve line2 = Line.CreateBound(footprint.First().GetEndPoint(0), footprint.First().GetEndPoint(0) + direction * distance).CreateReversed();
            Line line3 = Line.CreateBound(line1.GetEndPoint(1), line2.GetEndPoint(0));
            List<Curve> edges = footprint.ToList();
            edges.Add(line1);
            edges.Add(line3);
            edges.Add(line2);
            CurveLoop loop = CurveLoop.Create(edges).TranslateToZ(minZ);
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, XYZ.BasisZ, Math.Abs(maxZ - minZ));
        }
        catch (Exception)
        {
            return null;
        }
    }
}
