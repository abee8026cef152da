/*
 * Builds a spiral followed by an arc between two lines, working in the local frame from
 * CreateTransform and mapping the results back with its inverse. GetSpiral gives the entry spiral
 * and the circle center. CreateArcForSpiralArc spans that circle from the spiral end to the point
 * whose tangent matches the exit direction. AlignSpiralArc then slides both curves along X until
 * the arc end lies on the exit line.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;
using System;
using System.Collections.Generic;

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralManagersNS
{
    internal class SpiralArcManager : BaseSpiralManager, ITransitionManager
    {
        public SpiralArcManager()
        {
        }

        public TransitionCreationResult GetFillet(JSONLine lineIn, JSONLine lineOut, TransitionCreationOptions options)
        {
            (Line planeInLine, Line planeOutLine) = RebaseLines(lineIn.GetCurve() as Line, lineOut.GetCurve() as Line);

            if (planeInLine == null || planeOutLine == null)
                return TransitionCreationResult.CreateInvalid("localizeME Строки выезразные капут");

            // All construction happens in this transformed frame, and each output curve gets the
            // inverse of the same transform at the end.
            Transform transform = CreateTransform(planeInLine, planeOutLine);
            Line normalPlaneInLine = planeInLine.CreateTransformed(transform) as Line;
            Line normalPlaneOutLine = planeOutLine.CreateTransformed(transform) as Line;

            (Curve inSpiral, XYZ profileCenter) = GetSpiral(normalPlaneInLine, normalPlaneOutLine, options.SpiralType, options.SpiralLengthIn, options.Radius);

            Arc arc = CreateArcForSpiralArc(inSpiral, normalPlaneOutLine, profileCenter, options.Radius);
            (Curve inline, Curve outArc) = AlignSpiralArc(normalPlaneOutLine, inSpiral, arc);

            // AlignSpiralArc returns a pair of nulls when the horizontal line through the arc end
            // misses the exit line.
            if (inline == null)
                return TransitionCreationResult.CreateInvalid();

            if (inline.GetEndPoint(0).X < 0)
                return TransitionCreationResult.CreateInvalid("localizeME угловая точка меньше нуля капец");

            JSONCurve jsonSpiralArc = new JSONSpiral(new SpiralCurve(inline, options.SpiralType, null, options.Radius, options.SpiralLengthIn));
            JSONCurve jsonArc = new JSONCircle(outArc as Arc);

            List<JSONCurve> list = new List<JSONCurve> { jsonSpiralArc, jsonArc };

            foreach (JSONCurve curve in list)
                curve.SetTransform(transform.Inverse);

            return new TransitionCreationResult(list);
        }

        private Arc CreateArcForSpiralArc(Curve inSpiral, Line lineOut, XYZ center, double radius)
        {
            Arc fullArc = Arc.Create(center, radius, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);

            XYZ startPoint = inSpiral.GetEndPoint(1);

            // Only the exit direction is used here, not the exit line's position; AlignSpiralArc
            // moves the curves onto the line afterwards.
            XYZ endPoint = GetPointOnArcByTangent(fullArc, lineOut.Direction.Normalize());

            XYZ midPoint = GetMidPoint(fullArc, startPoint, endPoint);

            return Arc.Create(startPoint, endPoint, midPoint);
        }

        private XYZ GetMidPoint(Arc fullArc, XYZ startPoint, XYZ endPoint)
        {
            double startParameter = fullArc.Project(startPoint).Parameter;
            double endParameter = fullArc.Project(endPoint).Parameter;

            // Adding 2π makes the arc run counterclockwise from start to end. Example: start 5.5
            // and end 0.5 give end 6.783 and a mid parameter of about 6.14, which lies between
            // them going counterclockwise.
            if (endParameter < startParameter)
                endParameter += 2 * Math.PI;

            double tValue = 0.5 * (startParameter + endParameter);

            return fullArc.Evaluate(tValue, false);
        }

        private XYZ GetPointOnArcByTangent(Arc arc, XYZ tangentDirection)
        {
            // The cross product with Z turns the tangent 90 degrees clockwise. A tangent of
            // (1,0,0) gives (0,-1,0), so the point sits straight below the center.
            XYZ radialDirection = (tangentDirection.CrossProduct(XYZ.BasisZ)).Normalize();

            return arc.Center + (radialDirection * arc.Radius);
        }

        private (Curve inSpiral, Curve spiralArc) AlignSpiralArc(Line planeOutLine, Curve inSpiral, Arc arc)
        {
            // The intersection lies on a horizontal line through the arc end, so the translation
            // is along X only. This keeps the spiral joined to the arc with tangents unchanged. A
            // miss, such as an exit line parallel to X, returns default.
            SetComparisonResult result = Line.CreateUnbound(arc.GetEndPoint(1), XYZ.BasisX).Intersect(planeOutLine, out IntersectionResultArray resultArray);

            if (!result.Equals(SetComparisonResult.Overlap))
                return default;

            Transform transform = Transform.CreateTranslation(resultArray[0].XYZPoint - arc.GetEndPoint(1));

            return (inSpiral.CreateTransformed(transform), arc.CreateTransformed(transform));
        }
    }
}
