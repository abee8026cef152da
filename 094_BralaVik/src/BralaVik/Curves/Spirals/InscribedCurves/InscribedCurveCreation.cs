/*
 * Builds a transition between two lines made of an entry spiral, a circular arc of the given
 * radius and an exit spiral, returned in travel order, or an empty list when a step fails.
 * CreateCurves trims both lines to their intersection and moves them into a local frame where the
 * entry line runs from the origin along +x and the far exit point lies above the x axis. It
 * generates both spirals of the chosen type there, shifts the exit spiral so both arc centers
 * coincide, slides everything onto the exit line, fits the arc between the spiral ends and maps
 * all three curves back. The static _isClockwise flag is set while building the frame and read
 * when the arc is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BralaVik.Common;
using BralaVik.Tools;
using g3;

namespace BralaVik.Curves.Spirals.InscribedCurves
{
    public static class InscribedCurveCreation
    {
        /// <summary>
        /// Shared by all calls; set in GetSpiralTrasformations before GetArcFromCurves reads it
        /// later in the same CreateCurves call.
        /// </summary>
        private static bool _isClockwise;

        public static IList<IParametricCurve2d> CreateCurves(Segment2d lineIn, Segment2d lineOut, InscribedCreationOptions options)
        {
            // Parallel lines have no intersection, so no transition is built.
            if (!CurveIntesections.UnboundLinesIntersection(lineIn.P0, lineIn.Direction, lineOut.P0, lineOut.Direction,
                    out var intersection)) return new List<IParametricCurve2d>();

            // The entry segment ends at the intersection and the exit segment starts there; each
            // keeps its endpoint farther from it.
            var (newLineIn, newLineOut) = GetNewLines(lineIn, lineOut, intersection);

            var (transformForward, transformBackward) = GetSpiralTrasformations(newLineIn, newLineOut);

            var fittedLineIn = (Segment2d)newLineIn.Clone();
            var fittedLineOut = (Segment2d)newLineOut.Clone();
            // Both lines go into the local frame; a clockwise turn is mirrored in y there, so the
            // spiral code only ever handles one turn direction.
            fittedLineIn.Transform(transformForward);
            fittedLineOut.Transform(transformForward);

            // Reversed copies let the exit spiral be generated from the far end of the exit line
            // back toward the intersection, with the entry line as the line it turns toward.
            var preparedLineIn = (Segment2d)fittedLineIn.Clone();
            preparedLineIn.Reverse();

            var preparedLineOut = (Segment2d)fittedLineOut.Clone();
            preparedLineOut.Reverse();

            var (spiralIn, arcCenterIn) = GenerateSpiralCurve(fittedLineIn, fittedLineOut, options.SpiralType, options.SpiralLengthIn, options.Radius);
            var (spiralOut, arcCenterOut) = GenerateSpiralCurve(preparedLineOut, preparedLineIn, options.SpiralType, options.SpiralLengthOut, options.Radius);

            // A null spiral means its type produced fewer than two points.
            if (spiralIn == null || spiralOut == null) return new List<IParametricCurve2d>();

            // An entry spiral starting at negative x would begin before the start of the trimmed
            // entry line, which is at the origin here.
            if (!TransformSpiralsAndArcConnection(spiralIn, spiralOut, fittedLineIn, fittedLineOut, arcCenterIn, arcCenterOut,
                    out var spiralInTransformed, out var spiralOutTransformed, out var arcCenter) ||
                spiralInTransformed.SampleT(0.0).x < 0.0) return new List<IParametricCurve2d>();

            // Both spirals still end at the arc here: their t = 1 end is the one nearest it.
            var arcOut = GetArcFromCurves(spiralInTransformed, spiralOutTransformed, arcCenter, options.Radius);

            // After reversing, the exit spiral runs from the arc to the exit line, so the three
            // curves chain end to start.
            spiralOutTransformed.Reverse();

            var result = new List<IParametricCurve2d>
            {
                spiralInTransformed,
                arcOut,
                spiralOutTransformed
            };

            // Returns every curve from the local frame to the input coordinates.
            foreach (var curve in result)
                curve.Transform(transformBackward);

            return result;
        }


        // Возвращает новые объекты

        private static (Segment2d, Segment2d) GetNewLines(Segment2d a, Segment2d b, Vector2d intersection)
        {
            // Keeps the endpoint farther from the intersection; e.g. a segment from (0,0) to (5,0)
            // meeting the other line at (10,0) keeps (0,0).
            var lineInNewPoint = Enumerable.Range(0, 2).Select(a.Endpoint).OrderBy(p => p.Distance(intersection)).LastOrDefault();
            var lineOutNewPoint = Enumerable.Range(0, 2).Select(b.Endpoint).OrderBy(p => p.Distance(intersection)).LastOrDefault();

            var newLineIn = new Segment2d(lineInNewPoint, intersection);
            var newLineOut = new Segment2d(intersection, lineOutNewPoint);

            return (newLineIn, newLineOut);
        }


        /// <summary>
        /// The second result is the entry direction turned 90° toward the side where b.P1 lies: the
        /// z cross product with the direction to b.P1 is +z or −z, and crossing that with the entry
        /// direction turns it to that side; e.g. entry (1,0) with b.P1 at (3,2) gives (0,1).
        /// </summary>
        private static (Vector2d, Vector2d) GetUnitVectors(Segment2d a, Segment2d b)
        {
            var firstPoint = a.P0;
            var secondPoint = a.P1;
            var thirdPoint = b.P1;

            var unitVectorIn = (secondPoint - firstPoint).Normalized;
            var unitVectorOut = (thirdPoint - firstPoint).Normalized;

            var crossProduct = new Vector3d(unitVectorIn.x, unitVectorIn.y, 0.0).Cross(new Vector3d(unitVectorOut.x, unitVectorOut.y, 0.0)).Normalized;
            var unitVectorBisector = crossProduct.Cross(new Vector3d(unitVectorIn.x, unitVectorIn.y, 0.0));
            var unitVectorBisectorV2 = new Vector2d(unitVectorBisector.x, unitVectorBisector.y);

            return (unitVectorIn, unitVectorBisectorV2);
        }


        // Возвращает новые объекты

        private static (TransformSequence2, TransformSequence2) GetSpiralTrasformations(Segment2d a, Segment2d b)
        {
            //точки
            var firstPoint = a.P0;
            var secondPoint = a.P1;
            var thirdPoint = b.P1;

            //единичные вектора и вектор биссектрисса
            var (unitVectorIn, unitVectorBisector) = GetUnitVectors(a, b);

            //векторное произведение двух единичных векторов
            var crossProduct = unitVectorIn.x * unitVectorBisector.y - unitVectorIn.y * unitVectorBisector.x;
            var angleIn = Math.Atan2(unitVectorIn.y, unitVectorIn.x);
            // The cross product of the entry direction with that perpendicular is +1 or −1, and it
            // is negative when b.P1 lies to the right of the entry direction.
            var flagIsClockwise = crossProduct < 0;

            // Moves the entry start to the origin and turns the entry direction onto +x; for a
            // right-hand turn the y mirror is appended so the exit side lies at +y.
            var transformForward = new TransformSequence2()
                .Translation(-firstPoint)
                .RotationRad(-angleIn, Vector2d.Zero);

            if (flagIsClockwise)
            {
                _isClockwise = true;
                transformForward.Scale(new Vector2d(1.0, -1.0));
            }

            else
                _isClockwise = false;

            // Undoes the forward steps in reverse order: the mirror (its own inverse) first, then
            // the rotation back, then the translation back.
            var transformBackward = new TransformSequence2();

            if (flagIsClockwise)
                transformBackward.Scale(new Vector2d(1.0, -1.0));

            transformBackward
                .RotationRad(angleIn, Vector2d.Zero)
                .Translation(firstPoint);

            return (transformForward, transformBackward);
        }


        /// <summary>
        /// Places a spiral built at the origin along +x onto a line that starts at basePoint with
        /// direction unitVectorIn, mirroring first when the perpendicular points to its right.
        /// </summary>
        private static TransformSequence2 GetSpiralTrasformation(Vector2d unitVectorIn, Vector2d unitVectorBisector, Vector2d basePoint)
        {
            var crossProduct = unitVectorIn.x * unitVectorBisector.y - unitVectorIn.y * unitVectorBisector.x;
            var transform = new TransformSequence2();

            if (crossProduct < 0)
                transform.Scale(new Vector2d(1.0, -1.0));

            var angleIn = Math.Atan2(unitVectorIn.y, unitVectorIn.x);

            transform.RotationRad(angleIn);

            transform.Translation(basePoint);

            return transform;
        }


        /// <summary>
        /// Returns the spiral placed on line a and the center of the arc it meets, one radius from
        /// its end along its normal; returns (null, default) when the type yields fewer than two
        /// points.
        /// </summary>
        private static (IParametricCurve2d, Vector2d) GenerateSpiralCurve(Segment2d a, Segment2d b, SpiralType type, double length, double radius)
        {
            IList<Vector2d> ordinatesBySpiral;
            IParametricCurve2d resultCurveByPoints = new Segment2d();
            Vector2d actualLengthVector;


            var (unitVectorIn, unitVectorBisector) = GetUnitVectors(a, b);

            var transform = GetSpiralTrasformation(unitVectorIn, unitVectorBisector, a.Endpoint(0));

            // b goes through the same transform before FixOrdinates checks which side its end lies
            // on.
            b.Transform(transform);

            var spiralCreation = DefineSpiralTypeCreation(type, length, radius);

            ordinatesBySpiral = spiralCreation.GeneratePoints();

            if (ordinatesBySpiral.Count < 2) return (null, default);

            // Points are kept when b's end lies above the x axis and mirrored in y otherwise,
            // including when it lies on the axis.
            ordinatesBySpiral = FixOrdinates(ordinatesBySpiral, b);

            resultCurveByPoints = BuildCurveFromPoints(ordinatesBySpiral);

            // The end tangent is turned a quarter clockwise; definitionFactorWithLine keeps that
            // perpendicular when its y has the tangent's sign and negates it otherwise, and the
            // arc center lies one radius along it from the spiral end.
            var firstTangent = resultCurveByPoints.TangentT(1.0);
            var secondTangent = new Vector2d(firstTangent.y, -firstTangent.x);
            var tangentFactor = definitionFactorWithLine(firstTangent, secondTangent);

            actualLengthVector = resultCurveByPoints.SampleT(1.0) + tangentFactor.Normalized * radius;
            // The curve and the center take the same transform so they stay in step.
            resultCurveByPoints.Transform(transform);
            actualLengthVector = transform.TransformP(actualLengthVector);

            return (resultCurveByPoints, actualLengthVector);

            #region LocalMethods

            Vector2d definitionFactorWithLine(Vector2d x1, Vector2d x2) => x1.y * x2.y > 0.0 ? x2 : x2 * -1.0;

            IList<Vector2d> FixOrdinates(IList<Vector2d> points, Segment2d pin)
            {
                if (pin.Endpoint(1).y > 0.0)
                    return points.ToList();
                return points.Select(point => new Vector2d(point.x, -1.0 * point.y)).ToList();
            }

            #endregion
        }

        /// <summary>
        /// Maps each listed type to its generator with the radius and length; any other value gives
        /// null.
        /// </summary>
        private static SpiralBase DefineSpiralTypeCreation(SpiralType type, double length, double radius)
        {
            SpiralBase result = null;

            switch (type)
            {
                case SpiralType.Clothoid:
                    result = new ClothoidSpiral(radius, length);
                    break;
                case SpiralType.Bloss:
                    result = new BlossSpiral(radius, length);
                    break;
                case SpiralType.CubicParabola:
                    result = new CubicParabolaSpiral(radius, length);
                    break;
                case SpiralType.Sinusoid:
                    result = new ClothoidSpiral2(radius, length);
                    break;
                case SpiralType.SineHalfWave:
                    result = new BesselSpiral(radius, length);
                    break;
                case SpiralType.JapaneseCubic:
                    result = new JapaneseCubicSpiral(radius, length);
                    break;
                case SpiralType.Biquadratic:
                    result = new BiquadraticSpiral(radius, length);
                    break;
            }

            return result;
        }

        private static IParametricCurve2d BuildCurveFromPoints(IList<Vector2d> ordinatesBySpiral)
        {
            // Interpolates the sampled points with a Hermite spline; GenerateSpiralCurve samples
            // it at t = 1 for the end point and tangent.
            return new HermiteSpline2d(ordinatesBySpiral.ToArray(), false);
        }

        private static bool TransformSpiralsAndArcConnection(
            IParametricCurve2d spiralIn, IParametricCurve2d spiralOut,
            Segment2d a, Segment2d b,
            Vector2d arcCenterIn, Vector2d arcCenterOut,
            out IParametricCurve2d spiralInTransformed, out IParametricCurve2d spiralOutTransformed,
            out Vector2d arcCenter)
        {
            // Outputs are set first so every false return leaves them at defaults.
            spiralInTransformed = default(Segment2d);
            spiralOutTransformed = default(Segment2d);
            arcCenter = default(Vector2d);

            var transform = new TransformSequence2();
            // Moving the exit spiral by the difference of the arc centers puts its center onto the
            // entry one, so a single arc can join both.
            transform.Translation(arcCenterIn - arcCenterOut);

            var shiftedSpiralOut = spiralOut.Clone();
            shiftedSpiralOut.Transform(transform);
            if (shiftedSpiralOut.SampleT(1.0).x < spiralIn.SampleT(1.0).x) return false;

            // Casts a ray in +x from the shifted exit spiral start to meet the exit line; sliding
            // everything by the hit keeps both spirals tangent to their lines.
            if (!CurveIntesections.BoundLinesIntersection(shiftedSpiralOut.SampleT(0.0), new Vector2d(CurveIntesections.InfinityValue, shiftedSpiralOut.SampleT(0.0).y),
                    b.PointBetween(0.0), b.PointBetween(1.0), out var intersection)) return false;

            transform = new TransformSequence2();
            // The ray is horizontal, so this shift has no y part and the entry spiral stays on the
            // x axis, the local entry line.
            var translationVector = intersection - shiftedSpiralOut.SampleT(0.0);
            transform.Translation(translationVector);

            spiralInTransformed = spiralIn.Clone();
            spiralInTransformed.Transform(transform);

            spiralOutTransformed = shiftedSpiralOut.Clone();
            spiralOutTransformed.Transform(transform);

            // The arc center takes the same shift, so it stays one radius from both spiral ends.
            arcCenter = transform.TransformP(arcCenterIn);
            return true;
        }


        private static Arc2d GetArcFromCurves(IParametricCurve2d spiralInTransformed, IParametricCurve2d spiralOutTransformed, Vector2d arcCenter, double radius)
        {
            Arc2d arc;

            var endOfSpiralInPoint = spiralInTransformed.SampleT(1.0);
            // The exit spiral is not reversed yet, so its t = 1 end is the one beside the arc.
            var startOfSpiralOutPoint = spiralOutTransformed.SampleT(1.0);

            // Arc2d runs counterclockwise, and a mirrored clockwise turn already bends
            // counterclockwise in the local frame, so it is built from the entry end as well.
            if (_isClockwise)
            {
                arc = new Arc2d(arcCenter, endOfSpiralInPoint, startOfSpiralOutPoint);
                return arc;
            }

            arc = new Arc2d(arcCenter, endOfSpiralInPoint, startOfSpiralOutPoint);
            return arc;
        }
    }
}
