/*
 * Resizes an elliptical DirectShape along one radius and keeps the elements joined to it
 * connected. UpdateShape takes the shape's neighbours at its start and at its end and scales the
 * ellipse. Inside one transaction it stores the new curve, then acts on the neighbours: if both
 * ends touch the matching other half of the same ellipse, that half is resized too; otherwise the
 * single neighbour at each end is trimmed or extended against the shape. Every change is recorded
 * as an old/new CurvesChangedArgs pair and raised before commit. The tool configurator is
 * completed after the transaction.
 */
using Autodesk.Revit.DB;

using CurveDrawerNS.Entities.SelectionProviderNS;

using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// 调整椭圆形状的大小，并同步修剪或延伸相邻的形状
/// </summary>
internal sealed partial class DirectShapeResizer : DirectShapeUpdateBase
{
    /// <summary>
    /// Taken from the shape on each UpdateShape call, and used for the transaction and every
    /// CurveTrimmer.
    /// </summary>
    private Document _doc;
    private readonly IToolConfigurator _configurator;
    private readonly IDirectShapeManager _shapeManager;
    private readonly IElementSplitter _splitter;
    private readonly ChangeNotifier _notifier;

    public DirectShapeResizer()
    {
        // The collaborators are resolved once, when the object is constructed.
        this._configurator = ServiceLocator.Get<IToolConfigurator>();
        this._shapeManager = ServiceLocator.Get<IDirectShapeManager>();
        this._splitter = ServiceLocator.Get<IElementSplitter>();
        this._notifier = ServiceLocator.Get<ChangeNotifier>();
    }

    public void UpdateShape(DirectShape shape, double size, CurveModifyOptions options)
    {
        this._doc = shape.Document;

        var (startNeighbours, endNeighbours) = this._splitter.SplitElements(shape);

        var ellipse = GetCurve(shape) as Ellipse;

        // This check compares radii, so it runs on the unmodified curves, before any update.
        bool isOtherHalf = IsOtherEllipseHalf(startNeighbours, endNeighbours, ellipse);

        Curve resized = ScaleEllipse(ellipse, size, options);

        if (resized == null)
        {
            return;
        }

        // This comparison chooses the trim order in AdjustNeighbour.
        bool grew = resized.Length > ellipse.Length;

        var changes = new List<CurvesChangedArgs>();

        using (Transaction transaction = new Transaction(this._doc))
        {
            transaction.Start(StringCache.Get(1629211365));

            // The shape manager's current curve is read before UpdateShape replaces it, so the
            // entry holds the old curve next to the new one.
            changes.Add(new CurvesChangedArgs(
                this._shapeManager.FindElement(new Reference(shape)),
                this._shapeManager.GetCurve(shape.Id),
                resized));

            this._shapeManager.UpdateShape(shape, resized);

            if (isOtherHalf)
            {
                ResizeEllipseElement(startNeighbours[0], size, options, changes);
            }
            else
            {
                AdjustNeighbours(shape, startNeighbours, endNeighbours, ellipse, grew, changes);
            }

            // Changes are raised only if something was recorded, and always inside the open
            // transaction, before commit.
            if (ListHelper.HasItems(changes))
            {
                this._notifier.RaiseCurvesChanged(changes);
            }

            transaction.Commit();
        }

        this._configurator.Complete();
    }

    private void AdjustNeighbours(DirectShape shape,
        IList<Element> startNeighbours,
        IList<Element> endNeighbours,
        Curve oldCurve,
        bool grew,
        List<CurvesChangedArgs> changes)
    {
        Curve curve = GetCurve(shape);

        // Only an end with exactly one neighbour is adjusted. With zero or several neighbours,
        // that end is left as it is.
        if (startNeighbours.Count == 1)
        {
            // At the start end, keepPoint is end 1 and movePoint is end 0; at the end side the two
            // are swapped.
            AdjustNeighbour(startNeighbours[0], oldCurve.GetEndPoint(0), curve.GetEndPoint(0), curve, shape,
                curve.GetEndPoint(1), curve.GetEndPoint(0), grew, changes);
        }

        // The curve is read again because adjusting the start neighbour may already have replaced
        // the shape's curve.
        curve = GetCurve(shape);

        if (endNeighbours.Count == 1)
        {
            AdjustNeighbour(endNeighbours[0], oldCurve.GetEndPoint(1), curve.GetEndPoint(1), curve, shape,
                curve.GetEndPoint(0), curve.GetEndPoint(1), grew, changes);
        }
    }

    private void AdjustNeighbour(Element neighbour,
        XYZ oldEnd,
        XYZ newEnd,
        Curve curve,
        DirectShape shape,
        XYZ keepPoint,
        XYZ movePoint,
        bool grew,
        List<CurvesChangedArgs> changes)
    {
        // The anchor is the old end point where the shape and the neighbour met.
        var anchor = new AnchorContext();
        anchor.AnchorPoint = oldEnd;

        Curve neighbourCurve = GetCurve(neighbour);

        // Splines are not trimmed. They are rotated and scaled so their end moves from the old
        // joint to the new one.
        if (neighbourCurve is HermiteSpline || neighbourCurve is NurbSpline)
        {
            TransformSpline(neighbour, neighbourCurve, anchor.AnchorPoint, newEnd, changes);
            return;
        }

        // When the shape grew, it is trimmed against the neighbour first, and the neighbour is
        // then trimmed against that result. When it shrank, the order is reversed: the neighbour
        // is fitted to the resized curve first.
        if (grew)
        {
            Curve trimmedShape = new CurveTrimmer(this._doc, neighbourCurve).TrimCurveWithFallback(curve, keepPoint, movePoint);

            if (trimmedShape == null)
            {
                // A null trim stops work on this end, and nothing is recorded or updated for it.
                return;
            }

            // Folding the two end points with SelectEndPoint picks the neighbour's end that is
            // farther from the old joint.
            XYZ neighbourEnd = GetEndPoints(neighbourCurve).Aggregate(anchor.SelectEndPoint);

            Curve trimmedNeighbour = new CurveTrimmer(this._doc, trimmedShape).TrimCurveWithFallback(neighbourCurve, neighbourEnd, anchor.AnchorPoint);

            if (trimmedNeighbour == null)
            {
                return;
            }

            changes.Add(new CurvesChangedArgs(
                this._shapeManager.FindElement(new Reference(shape)),
                this._shapeManager.GetCurve(shape.Id),
                trimmedShape));
            changes.Add(new CurvesChangedArgs(
                this._shapeManager.FindElement(new Reference(neighbour)),
                this._shapeManager.GetCurve(neighbour.Id),
                trimmedNeighbour));

            // Both elements are updated only after both change entries are recorded.
            this._shapeManager.UpdateShape(shape, trimmedShape);
            this._shapeManager.UpdateShape(neighbour as DirectShape, trimmedNeighbour);
        }
        else
        {
            XYZ neighbourEnd = GetEndPoints(neighbourCurve).Aggregate(anchor.SelectOppositeEndPoint);

            Curve trimmedNeighbour = new CurveTrimmer(this._doc, curve).TrimCurveWithFallback(neighbourCurve, neighbourEnd, anchor.AnchorPoint);

            if (trimmedNeighbour == null)
            {
                return;
            }

            Curve trimmedShape = new CurveTrimmer(this._doc, trimmedNeighbour).TrimCurveWithFallback(curve, keepPoint, movePoint);

            if (trimmedShape == null)
            {
                return;
            }

            changes.Add(new CurvesChangedArgs(
                this._shapeManager.FindElement(new Reference(shape)),
                this._shapeManager.GetCurve(shape.Id),
                trimmedShape));
            changes.Add(new CurvesChangedArgs(
                this._shapeManager.FindElement(new Reference(neighbour)),
                this._shapeManager.GetCurve(neighbour.Id),
                trimmedNeighbour));

            this._shapeManager.UpdateShape(shape, trimmedShape);
            this._shapeManager.UpdateShape(neighbour as DirectShape, trimmedNeighbour);
        }
    }

    private IList<XYZ> GetEndPoints(Curve curve)
    {
        // This yields end points 0 and 1 in order, so the Aggregate calls compare exactly two
        // points.
        IList<XYZ> points = Enumerable.Range(0, 2)
            .Select(curve.GetEndPoint)
            .ToList();

        return points;
    }

    private void TransformSpline(Element element, Curve curve, XYZ from, XYZ to, List<CurvesChangedArgs> changes)
    {
        Curve transformed = new CurveTransformer().RotateAndScaleCurve(curve, from, to);

        changes.Add(new CurvesChangedArgs(
            this._shapeManager.FindElement(new Reference(element)),
            this._shapeManager.GetCurve(element.Id),
            transformed));

        this._shapeManager.UpdateShape(element as DirectShape, transformed);
    }

    private void ResizeEllipseElement(Element element, double size, CurveModifyOptions options, List<CurvesChangedArgs> changes)
    {
        var ellipse = GetCurve(element) as Ellipse;

        if (ellipse == null)
        {
            return;
        }

        Curve resized = ScaleEllipse(ellipse, size, options);

        changes.Add(new CurvesChangedArgs(
            this._shapeManager.FindElement(new Reference(element)),
            this._shapeManager.GetCurve(element.Id),
            resized));

        this._shapeManager.UpdateShape(element as DirectShape, resized);
    }

    private Curve ScaleEllipse(Ellipse ellipse, double size, CurveModifyOptions options)
    {
        double radius = options.Equals(CurveModifyOptions.Horizontal) ? ellipse.RadiusX : ellipse.RadiusY;
        // Example: with Horizontal, RadiusX 2, RadiusY 1 and size 3, the factor is 1.5 and the new
        // radii are 3 and 1.5. Both radii scale, so the proportions are kept.
        double factor = size / radius;

        // An unbound ellipse is rebuilt over the full range 0..2π; a bound one keeps its own
        // parameter range.
        double startParameter = ellipse.IsBound ? ellipse.GetEndParameter(0) : 0d;
        double endParameter = ellipse.IsBound ? ellipse.GetEndParameter(1) : 2 * System.Math.PI;

        Curve scaled = Ellipse.CreateCurve(
            ellipse.Center,
            ellipse.RadiusX * factor,
            ellipse.RadiusY * factor,
            ellipse.XDirection,
            ellipse.YDirection,
            startParameter,
            endParameter);

        return scaled;
    }

    private Curve GetCurve(Element element)
    {
        return this._shapeManager.GetCurve(element.Id);
    }

    private bool IsOtherEllipseHalf(IList<Element> startNeighbours, IList<Element> endNeighbours, Ellipse ellipse)
    {
        // To count as the other half, the same single element must touch both ends.
        if (startNeighbours.Count != 1
            || endNeighbours.Count != 1
            || !startNeighbours[0].Id.Equals(endNeighbours[0].Id))
        {
            return false;
        }

        var other = GetCurve(startNeighbours[0]) as Ellipse;

        if (other == null)
        {
            return false;
        }

        // The radii and the centre must match within 1e-05.
        if (System.Math.Abs(other.RadiusX - ellipse.RadiusX) > 1e-05)
        {
            return false;
        }

        if (System.Math.Abs(other.RadiusY - ellipse.RadiusY) > 1e-05)
        {
            return false;
        }

        if (other.Center.DistanceTo(ellipse.Center) > 1e-05)
        {
            return false;
        }

        XYZ midPoint = GetMidPoint(ellipse);
        XYZ otherMidPoint = GetMidPoint(other);

        // The midpoints must differ, so the neighbour is not the same arc.
        return midPoint.DistanceTo(otherMidPoint) > 1e-05;
    }

    private XYZ GetMidPoint(Curve curve)
    {
        // The midpoint is taken at the average of the raw end parameters.
        double parameter = 0.5 * (curve.GetEndParameter(0) + curve.GetEndParameter(1));

        return curve.Evaluate(parameter, false);
    }

    private sealed partial class AnchorContext
    {
        public XYZ AnchorPoint;

        /// <summary>
        /// Of two end points, the one away from the anchor (the end that stays).
        /// </summary>
        public XYZ SelectEndPoint(XYZ first, XYZ second)
        {
            // On a tie, the first point is returned.
            return first.DistanceTo(AnchorPoint) >= second.DistanceTo(AnchorPoint) ? first : second;
        }

        /// <summary>
        /// Of two end points, the one opposite the anchor.
        /// </summary>
        public XYZ SelectOppositeEndPoint(XYZ first, XYZ second)
        {
            return SelectEndPoint(first, second);
        }
    }
}
