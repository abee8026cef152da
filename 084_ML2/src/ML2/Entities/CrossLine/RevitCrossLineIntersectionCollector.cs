/*
 * Finds where a profile line crosses isogypsum model curves shown in a view and returns the
 * crossings sorted by elevation, lowest first. For each curve the profile is shifted vertically to
 * the curve's sketch plane height before the overlap points are taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ML.Entities.Selection;
using View = Autodesk.Revit.DB.View;

namespace ML.Entities.CrossLine
{
    public class RevitCrossLineIntersectionCollector : ICrossLineIntersectionCollector
    {
        private readonly ISelectionFiltersFactory _selectionFiltersFactory;

        public RevitCrossLineIntersectionCollector(ISelectionFiltersFactory selectionFiltersFactory)
        {
            _selectionFiltersFactory = selectionFiltersFactory;
        }

        public IReadOnlyCollection<CrossLineIntersection> FindIsogypsums(ReferencePlane crossline)
        {
            var currentDocument = crossline.Document;
            var currentView = currentDocument.ActiveView;
            // The reference plane's bubble end and free end become the start and end of the
            // profile, checked against the document's active view.
            var intersectionList = FindIsogypsums(currentView, crossline.BubbleEnd, crossline.FreeEnd);
            return intersectionList;
        }

        public IReadOnlyCollection<CrossLineIntersection> FindIsogypsums(View view, XYZ startPoint, XYZ endPoint)
        {
            var profileLine = Line.CreateBound(startPoint, endPoint);
            IReadOnlyCollection<CrossLineIntersection> intersectionList = FindIsogypsumModelCurves(view)
                .SelectMany(mc => GetIntersectionPoints(mc, profileLine))
                .OrderBy(ip => ip.Elevation)
                .ToList();

            return intersectionList;
        }

        private IEnumerable<ModelCurve> FindIsogypsumModelCurves(View view)
        {
            // Scoping the collector to the view limits the result to elements visible in that
            // view.
            var modelCurves = new FilteredElementCollector(view.Document, view.Id);
            var selectionFilter = _selectionFiltersFactory.CreateIsogypsumOrIsogypsumTextSelectionFilter();
            Schema.Lookup(new Guid(AppResources.IsogypsumElevationTextNote_GUID));
            var list = modelCurves
                .OfCategory(BuiltInCategory.OST_Lines)
                .OfType<ModelCurve>()
                .Where(mc => selectionFilter.AllowElement(mc));

            return list;
        }

        private static IEnumerable<CrossLineIntersection> GetIntersectionPoints(ModelCurve curve, Curve profile)
        {
            // Only the profile's start Z is used; for example, a curve on a plane at Z=5 with a
            // profile starting at Z=0 gives a +5 shift for the whole line.
            var elevationVector = (GetElevation(curve) - profile.GetEndPoint(0).Z) * XYZ.BasisZ;
            var transformedProfile = profile.CreateTransformed(Transform.CreateTranslation(elevationVector));

            var intersectionList = new List<(XYZ point, double curveParameter)>();
            var docVersionNumber = Convert.ToInt32(curve.Document.Application.VersionNumber);
            var maxSupportedVersion = 2027;
            var isVersionSupported = docVersionNumber < maxSupportedVersion;

            if (isVersionSupported)
            {
                intersectionList = WELBEBEX.CurveIntersections.GetOverlapPoints(curve.GeometryCurve, transformedProfile);
            }
            else
            {
                intersectionList = WELBEBEX.CurveIntersections.GetOverlapPoints(curve.GeometryCurve, transformedProfile);
            }

            // A curve the profile does not cross contributes no intersections.
            if (!intersectionList.Any()) return new List<CrossLineIntersection>();
            // Each crossing records its point's Z as the elevation and its parameter on the
            // isogypsum curve.
            return intersectionList.Select(p => 
                new CrossLineIntersection(curve, p.point.Z, p.curveParameter, p.point));
        }

        private static double GetElevation(ModelCurve curve) => curve.SketchPlane.GetPlane().Origin.Z;
    }
}
