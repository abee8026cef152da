/*
 * Builds the sculpting preview around a picked topography point and stores the points that a later
 * commit adds to the surface. RedrawPreview keeps the ray caster in a static field, builds the
 * shared reference spline the first time it is needed, and then runs the gain or smooth-out
 * routine according to the operation type. Both routines lay copies of a profile around the point
 * at an angular spacing chosen by PointDensity and drop samples onto the ground through
 * PointOnTopography. They then filter the samples, replace the preview DirectShape, and write
 * PointsForAdding and SculpturingFlatRegion into the shared settings. PointOnTopography reads the
 * static field, so RedrawPreview must run before it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Settings;
using ModifyTopography.Builders;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry;


namespace ModifyTopography.EditModes.SculpturingEditMode
{
    static class Sculpturing
    {
        /// <summary>
        /// Ray caster used by PointOnTopography; it is null until RedrawPreview first assigns it.
        /// </summary>
        public static ReferenceIntersector ReferenceIntersector;

        public static void RedrawPreview(XYZ pointOnTopography, ReferenceIntersector referenceIntersector)
        {
            ReferenceIntersector = referenceIntersector;

            // The reference spline is built once and reused by every later gain preview; the cast
            // yields null if the created curve is not a NurbSpline.
            if (SculpturingModeManager.EtalonSpline == null)
                SculpturingModeManager.EtalonSpline = SculpturingModeManager.CreateEtalonSpline() as NurbSpline;

            // Operation types other than Gain and SmoothOut leave the previous preview and the
            // stored points untouched.
            if (EditingSettings.SculpturingSettings.OperationType.Equals(SculpturingOperationType.Gain))
            {
                SculpturingGain(pointOnTopography);
            }
            else if (EditingSettings.SculpturingSettings.OperationType.Equals(SculpturingOperationType.SmoothOut))
            {
                SculpturingSmoothOut(pointOnTopography);
            }
        }

        public static void SculpturingGain(XYZ point)
        {
            // The reference profile stays in the XZ plane and is stretched horizontally by
            // ShapeSize and vertically by GainValue, so a negative GainValue flips it downward;
            // AsOrdered keeps the control points in spline order despite the parallel query.
            List<XYZ> ctrlPoints = SculpturingModeManager.EtalonSpline.
                CtrlPoints.AsParallel().AsOrdered().Select(x => new XYZ(x.X * EditingSettings.SculpturingSettings.ShapeSize, 0, x.Z * EditingSettings.SculpturingSettings.GainValue)).ToList();
            List<double> weights = ctrlPoints.Select(x => 1.0).ToList();
            Curve curve = NurbSpline.CreateCurve(ctrlPoints, weights);

            // Moves the curve's start to ShapeSize along -X from the picked point, so the profile
            // rises from the rim toward the point.
            XYZ vector = point - curve.GetEndPoint(0);
            vector -= new XYZ(EditingSettings.SculpturingSettings.ShapeSize, 0, 0);
            curve = curve.CreateTransformed(Transform.CreateTranslation(vector)) as NurbSpline;

            EditingSettings.SculpturingSettings.SculpturingFlatRegion = CreateRegion(point);

            // Sorted descending, the list gives angle 60° (6 profiles) for PointDensity 1 and 8°
            // (45 profiles) for PointDensity 10; PointDensity must lie in 1..10 or the index
            // throws.
            List<double> values = new List<double>() { 8.0, 10.0, 12.0, 15.0, 20.0, 24.0, 30.0, 36.0, 48.0, 60.0 }.OrderByDescending(x => x).ToList();
            double angle = values[EditingSettings.SculpturingSettings.PointDensity - 1];
            int count = (int)(360.0 / angle);

            List<Curve> curves = new List<Curve>();
            for (int i = 0; i < count; i++)
            {
                // Each copy is rotated about the curve's end point, which fans the profiles around
                // the centre of the shape.
                Transform tRotate = Transform.CreateRotationAtPoint(XYZ.BasisZ, i * Extensions.Extensions.ToRadians(angle), curve.GetEndPoint(1));
                Curve _curve = curve.CreateTransformed(tRotate);
                curves.Add(_curve);
            }

            List<XYZ> resultPoints = new List<XYZ>();
            List<XYZ> previewPoints = new List<XYZ>();
            foreach (Curve _curve in curves)
            {
                XYZ zeroPoint = _curve.GetEndPoint(0);
                // Samples each profile at parameters 0, 0.2, 0.4 and so on; temp is the sample's
                // height difference from the profile's start, which sits on the rim.
                for (double j = 0; j <= 1; j += 0.2)
                {
                    XYZ tempPoint = _curve.Evaluate(j, true);
                    double temp = Math.Abs(tempPoint.Z - zeroPoint.Z);
                    // A sample whose projection misses the ground is dropped from both lists. The
                    // preview keeps the ground point, while the result point is lowered or raised
                    // by temp according to the sign of GainValue; a zero GainValue leaves it on
                    // the ground.
                    XYZ tempPoint2 = PointOnTopography(tempPoint);
                    if (tempPoint2 != null)
                    {
                        previewPoints.Add(tempPoint2);
                        if (EditingSettings.SculpturingSettings.GainValue < 0)
                            tempPoint2 -= XYZ.BasisZ * temp;
                        else if (EditingSettings.SculpturingSettings.GainValue > 0)
                            tempPoint2 += XYZ.BasisZ * temp;
                        resultPoints.Add(tempPoint2);
                    }
                }
            }

            // The old preview shape is deleted in its own transaction before the new one is
            // created; a failing delete is ignored so that the new preview is still made.
            if (EditingSettings.SculpturingSettings.PointsPreview?.IsValidObject == true)
            {
                using (Transaction t = new Transaction(GlobalSettings.Document))
                {
                    t.Start("Delete PointsPreview");
                    try { GlobalSettings.Document.Delete(new List<ElementId>() { EditingSettings.SculpturingSettings.PointsPreview.Id }); }
                    catch { }
                    t.Commit();
                }
            }

            resultPoints = PointFunctions.GeneralPointFiltering(resultPoints);
            previewPoints = PointFunctions.GeneralPointFiltering(previewPoints);

            if (EditingSettings.GridSettings.Region != null)
            {
                // The lambda reads as !(inside.Equals(InvertRegion)): with InvertRegion false only
                // points inside RegionExtrusion are kept, and with it true only points outside are
                // kept.
                resultPoints = resultPoints.Where(x => !PolygonFunctions.PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion)
                .Equals(EditingSettings.GridSettings.InvertRegion)).ToList();

                previewPoints = previewPoints.Where(x => !PolygonFunctions.PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion)
                .Equals(EditingSettings.GridSettings.InvertRegion)).ToList();
            }

            EditingSettings.SculpturingSettings.PointsForAdding = resultPoints;
            EditingSettings.SculpturingSettings.PointsPreview = DirectShapeFactory.CreateDirectShape(GlobalSettings.Document, previewPoints, "Default",
                BuiltInCategory.OST_TopographyContour);
        }

        public static void SculpturingSmoothOut(XYZ point)
        {
            // Fraction of the vertical gap to the chord that each point moves; a point 2 ft below
            // its chord rises 0.1 ft.
            double coef = 0.05;

            List<XYZ> resultPoints = new List<XYZ>();
            List<XYZ> previewPoints = new List<XYZ>();

            EditingSettings.SculpturingSettings.SculpturingFlatRegion = CreateRegion(point);

            List<double> values = new List<double>() { 8.0, 10.0, 12.0, 15.0, 20.0, 24.0, 30.0, 36.0, 48.0, 60.0 }.OrderByDescending(x => x).ToList();
            double angle = values[EditingSettings.SculpturingSettings.PointDensity - 1];
            int count = (int)(360.0 / angle);

            // A diameter of length 2 × ShapeSize along X, centred on the point; each rotated copy
            // gives one cut across the shape.
            XYZ pA = point - (XYZ.BasisX * EditingSettings.SculpturingSettings.ShapeSize);
            XYZ pB = point + (XYZ.BasisX * EditingSettings.SculpturingSettings.ShapeSize);

            Line mainLine = null;

            try
            {
                mainLine = Line.CreateBound(pA, pB);
            }
            catch { }

            List<Curve> curves = new List<Curve>();
            for (int i = 0; i < count; i++)
            {
                Transform tRotate = Transform.CreateRotationAtPoint(XYZ.BasisZ, i * Extensions.Extensions.ToRadians(angle), point);
                Curve _curve = mainLine.CreateTransformed(tRotate);
                curves.Add(_curve);
            }

            foreach (Line currLine in curves)
            {
                List<XYZ> temp = new List<XYZ>();
                int centreIndex = -1;

                // Samples each diameter at steps of 0.1 from 0. Repeated additions of 0.1 are
                // inexact, so the centre sample is found within 0.05 of 0.5 instead of by
                // equality.
                for (double d = 0; d <= 1; d += 0.1)
                {
                    XYZ tempPoint = currLine.Evaluate(d, true);
                    XYZ previewPO = PointOnTopography(tempPoint);

                    if (previewPO != null)
                    {
                        if (Math.Abs(d - 0.5) < 0.05)
                            centreIndex = temp.Count;
                        temp.Add(previewPO);
                    }
                }

                // The preview shows every ground hit, including the centre, while the smoothing
                // below uses the remaining points.
                previewPoints.AddRange(temp);

                // The centre sample is removed only if it hit the ground; its index was recorded
                // when it was added.
                if (centreIndex >= 0)
                    temp.RemoveAt(centreIndex);

                Line sideLine = null;

                try
                {
                    // The chord joins the first and last ground hits of this diameter. If fewer
                    // than two distinct hits remain, CreateBound throws and the diameter adds no
                    // result points.
                    sideLine = Line.CreateBound(temp.First(), temp.Last());                   
                }
                catch { continue; }

                foreach (XYZ currPt in temp)
                {
                    XYZ startPoint = null;
                    Line line = null;
                    Line l1 = null;

                    try
                    {
                        // A vertical line through the sample meets the chord directly above or
                        // below it, and that meeting point becomes startPoint.
                        line = Line.CreateUnbound(currPt, XYZ.BasisZ);
                    }
                    catch { }

                    SetComparisonResult setResult = line.UniversalIntersect(sideLine, out IntersectionResultArray ira);

                    if (setResult.Equals(SetComparisonResult.Overlap))
                    {
                        List<IntersectionResult> results = ira.Cast<IntersectionResult>().ToList();
                        startPoint = results.First().XYZPoint;
                    }

                    if (startPoint != null)
                    {
                        // The sample moves toward the chord by coef times its vertical gap, so
                        // bumps above the chord are lowered and hollows below it are raised.
                        double distance = startPoint.DistanceTo(currPt);
                        distance *= coef;

                        XYZ vector = (startPoint - currPt).Normalize();

                        XYZ point1 = currPt;
                        XYZ point1First = distance * vector;

                        point1 += point1First;
                        resultPoints.Add(point1);
                    }
                }
            }

            if (EditingSettings.SculpturingSettings.PointsPreview?.IsValidObject == true)
            {
                using (Transaction t = new Transaction(GlobalSettings.Document))
                {
                    t.Start("Delete PointsPreview");
                    try { GlobalSettings.Document.Delete(new List<ElementId>() { EditingSettings.SculpturingSettings.PointsPreview.Id }); }
                    catch { }
                    t.Commit();
                }
            }

            // Cleanup and region filtering match the gain path, so both operations hand
            // PointsForAdding over in the same form.
            resultPoints = PointFunctions.GeneralPointFiltering(resultPoints);
            previewPoints = PointFunctions.GeneralPointFiltering(previewPoints);

            if (EditingSettings.GridSettings.Region != null)
            {
                resultPoints = resultPoints.Where(x => !PolygonFunctions.PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion)
                .Equals(EditingSettings.GridSettings.InvertRegion)).ToList();

                previewPoints = previewPoints.Where(x => !PolygonFunctions.PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion)
                .Equals(EditingSettings.GridSettings.InvertRegion)).ToList();
            }

            EditingSettings.SculpturingSettings.PointsForAdding = resultPoints;
            EditingSettings.SculpturingSettings.PointsPreview = DirectShapeFactory.CreateDirectShape(GlobalSettings.Document, previewPoints, "Default",
                BuiltInCategory.OST_TopographyContour);
        }

        /// <summary>
        /// Casts a ray straight down from Flat(point, ExtremeElevation) and returns the global
        /// point of the nearest hit. It returns null when the ray hits nothing or the hit has no
        /// reference.
        /// </summary>
        public static XYZ PointOnTopography(XYZ point)
        {
            ReferenceWithContext rwc = ReferenceIntersector.FindNearest(Extensions.Extensions.Flat(point, EditingSettings.GridSettings.ExtremeElevation), XYZ.BasisZ.Negate());
            if(rwc != null)
            {
                if(rwc.GetReference() != null)
                {
                    return rwc.GetReference().GlobalPoint;
                }
            }
            return null;
        }

        /// <summary>
        /// Outline of the affected area: a circle of radius ShapeSize plus 0.1 in the XY plane at
        /// the point's height, built from two half arcs. Each arc is sampled at normalized
        /// parameters 0 to 0.9 in steps of 0.1, about 20 points before filtering; if arc creation
        /// throws, the result is an empty list.
        /// </summary>
        public static List<XYZ> CreateRegion(XYZ point)
        {
            double dist = 0.1;

            List<Curve> curves = new List<Curve>();
            try
            {
                Arc arc1 = Arc.Create(point, EditingSettings.SculpturingSettings.ShapeSize + dist, 0.0, Math.PI, XYZ.BasisX, XYZ.BasisY);
                Arc arc2 = Arc.Create(point, EditingSettings.SculpturingSettings.ShapeSize + dist, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
                curves.Add(arc1);
                curves.Add(arc2);
            }
            catch
            {
                return new List<XYZ>();
            }

            List<XYZ> output = new List<XYZ>();
            double step = 0.1;
            foreach (Curve currCurve in curves)
            {
                for (double i = 0; i < 1; i += step)
                {
                    XYZ p = currCurve.Evaluate(i, true);
                    output.Add(p);
                }
            }

            output = PointFunctions.GeneralPointFiltering(output);
            return output;
        }
    }
}
