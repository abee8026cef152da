using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Edit tool for the radius, start and end of an arc
/// </summary>
internal sealed class ArcCurveTool : CurveDrawingTool3
{
    /// <summary>
    /// Whether the selected curve has connected elements
    /// </summary>
    private bool hasConnectedElements;

    #region Revit

    /// <summary>
    /// Reads the connections of the selected element
    /// </summary>
    /// <param name="item">The references</param>
    protected override void OnReferencesSelected(IList<Reference> item)
    {
        var curveComponent = this.document.GetElement(item[0]);

        // Either list being non-empty marks the curve as connected, which locks its end points
        // during the radius edit.
        var (rependList, repepList) = this.drawingSettings.SplitElements(curveComponent);

        this.hasConnectedElements = rependList.Any() || repepList.Any();
    }

    /// <summary>
    /// Enables the preview for the radius edit
    /// </summary>
    /// <param name="releType">The draw option</param>
    protected override void OnBeforePick(DrawOptions releType)
    {
        // Only the radius edit shows a preview; the start and end edits do not.
        this.previewEnabled = releType.Equals(DrawOptions.SphericalEdit);
    }

    /// <summary>
    /// Creates the drawer shape
    /// </summary>
    /// <param name="item">The draw option</param>
    /// <returns>Returning the shape on <see cref="CurveShape"/></returns>
    protected override CurveShape CreateDrawer(DrawOptions item)
    {
        var module = new RadialArcCommand(this.uiApplication);
        
        bool flag = item.Equals(DrawOptions.SphericalEdit);

        module.SetCollapsed(flag);
        CurveShape toolWpfToHelpReceive = module;
        return toolWpfToHelpReceive;
    }

    /// <summary>
    /// Builds the edited curves
    /// </summary>
    /// <param name="value">The curves</param>
    /// <param name="bgimModel">The origin point</param>
    /// <param name="curve">The picked point</param>
    /// <param name="icex">The draw option</param>
    /// <param name="geting">The transform</param>
    /// <returns>Returning the curves on <see cref="IList{T}"/> - <see cref="Curve"/></returns>
    public override IList<Curve> TransformCurves(
                                                        IList<Curve> value,
                                                        XYZ bgimModel,
                                                        XYZ curve,
                                                        DrawOptions icex,
                                                        Transform geting)
    {
        EnvCurveType curveType;
        var arcScenario =
            value.FirstOrDefault(element => element is Arc) as Arc;
        IList<Curve> originCurves;

        if (arcScenario == null)
        {
            // With no arc in the input the result is a one-item list holding null, not an empty
            // list.
            originCurves = new List<Curve> { null };
        }
        else
        {
            bool arc2D = this.IsClosedArc(arcScenario);
                
            var points = this.GetEditPoints(arcScenario, curve, icex, arc2D);

            curveType = arc2D ? EnvCurveType.Circle : EnvCurveType.ArcByThreePoints;

            // The offset is passed as 0 and the radius as null, so the radius comes from the
            // points themselves.
            originCurves = new EnvironmentCurveFactory(points, curveType, geting, new double?(0), new double?()).CreateCurves();
        }
        
        return originCurves;
    }

    /// <summary>
    /// Checks whether the arc is a closed circle
    /// </summary>
    /// <param name="arc">The arc</param>
    /// <returns>Returning closed state on <see cref="T:bool"/></returns>
    private bool IsClosedArc(Arc arc)
    {
        // An unbound arc counts as closed, so both full circles and unbound arcs are edited by
        // center and picked point.
        var result = CurveExtensions.IsClosedCurve(arc) || !arc.IsBound;

        return result;
    }
    #endregion

    #region Revit

    /// <summary>
    /// Gets the edited points for the draw option
    /// </summary>
    /// <param name="arc">The arc</param>
    /// <param name="curve">The picked point</param>
    /// <param name="icex">The draw option</param>
    /// <param name="is2DCurve">The is2DCurve</param>
    /// <returns>Returning the points on <see cref="IList{T}"/> - <see cref="XYZ"/></returns>
    private IList<XYZ> GetEditPoints(Arc arc, XYZ curve, DrawOptions icex, bool is2DCurve)
    {
        bool origin = is2DCurve;
        IList<XYZ> anArgs;

        if (origin)
        {
            // A closed arc ignores the draw option and is rebuilt from its center and the picked
            // point.
            anArgs = GetCenterPoints(arc, curve);
        }
        else
        {
            var enumerator = icex;

            switch (enumerator)
            {
                case DrawOptions.SphericalEdit:
                    anArgs = GetRadiusPoints(arc, curve);
                    break;
                case DrawOptions.LinearOffsetEdit:
                    anArgs = GetEndEditPoints(arc, curve);
                    break;
                case DrawOptions.LinearEdit:
                    anArgs = GetStartEditPoints(arc, curve);
                    break;
                
                // Any other option yields no points.
                default:
                    anArgs = new List<XYZ>();
                    break;
            }
        }

        return anArgs;
    }

    /// <summary>
    /// Gets the points of the arc at the new radius
    /// </summary>
    /// <param name="arcScenario">The origin arc</param>
    /// <param name="curveWpfPoint">The picked point</param>
    /// <returns>Returning the points on <see cref="IList{T}"/> - <see cref="XYZ"/></returns>
    private IList<XYZ> GetRadiusPoints(Arc arcScenario, XYZ curveWpfPoint)
    {
        IList<XYZ> resultData;

        // With connected elements the end points stay fixed and the picked point becomes the third
        // point, so the arc passes through it.
        if (this.hasConnectedElements)
        {
            resultData = new List<XYZ> { arcScenario.GetEndPoint(0), arcScenario.GetEndPoint(1), curveWpfPoint };
        }
        else
        {
            var dist = arcScenario.Center.DistanceTo(curveWpfPoint);

            // A pick within 0.001 of the center would make a near-zero radius, so no points are
            // returned.
            if (Math.Abs(dist) < 0.001)
            {
                resultData = new List<XYZ>();
            }
            else
            {
                // Each end point and the arc's midpoint are pushed along their ray from the center
                // to the new radius, keeping the swept angle. Example: center at origin, end
                // (2,0,0), pick 3 away gives end (3,0,0).
                var ep0 = arcScenario.Center + (arcScenario.GetEndPoint(0) - arcScenario.Center).Normalize() * dist;
                var ep1 = arcScenario.Center + (arcScenario.GetEndPoint(1) - arcScenario.Center).Normalize() * dist;

                var endParm = (arcScenario.GetEndParameter(0) + arcScenario.GetEndParameter(1)) * 0.5;
                var pt = arcScenario.Evaluate(endParm, false);
                var ptNew = arcScenario.Center + (pt - arcScenario.Center).Normalize() * dist;

                resultData = new List<XYZ> { ep0, ep1, ptNew };
            }
        }

        return resultData;
    }

    /// <summary>
    /// Gets the center and the picked point
    /// </summary>
    /// <param name="arc">The arc</param>
    /// <param name="curveWpfPoint">The picked point</param>
    /// <returns>Returning the points on <see cref="IList{T}"/> - <see cref="XYZ"/></returns>
    private IList<XYZ> GetCenterPoints(Arc arc, XYZ curveWpfPoint)
    {
        var resultData = new List<XYZ>
        {
            arc.Center,
            curveWpfPoint
        };

        return resultData;
    }

    /// <summary>
    /// Gets the points with a moved start point
    /// </summary>
    /// <param name="arc">The origin arc</param>
    /// <param name="curveWpfPoint">The picked point</param>
    /// <returns>Returning the points on <see cref="IList{T}"/> - <see cref="XYZ"/></returns>
    private IList<XYZ> GetStartEditPoints(Arc arc, XYZ curveWpfPoint)
    {
        IList<XYZ> bnkResult;

        try
        {
            // curve from the center
            var curve = this.CreateFullCircle(arc);

            var intOnCurv = curve.Project(curveWpfPoint);
            var topInt = intOnCurv.XYZPoint;
            var secondNext = curve.Project(arc.GetEndPoint(1)).Parameter;

            // intOnCurv.Parameter provides the curves target point to use
            var parmDist = intOnCurv.Parameter;

            // -2 pi so always going in the same direction
            if (secondNext < parmDist)
            {
                // The new start is moved below the fixed end's parameter so the midpoint lies on
                // the arc between them. Example: start 5.5, end 1.0 gives start -0.78, middle
                // 0.11.
                parmDist -= 2 * Math.PI;
            }

            var parm = (parmDist + secondNext) * 0.5;

            var ptReplacementForsecondNext = curve.Evaluate(parm, false);

            // The order start, end, point-on-arc is what the curve factory reads; the third point
            // picks the side of the circle.
            bnkResult = new List<XYZ> { topInt, arc.GetEndPoint(1), ptReplacementForsecondNext };
        }
        catch (Exception)
        {
            bnkResult = new List<XYZ>();
        }
        
        return bnkResult;
    }

    /// <summary>
    /// Gets the points with a moved end point
    /// </summary>
    /// <param name="arc">The origin arc</param>
    /// <param name="curveWpfPoint">The picked point</param>
    /// <returns>Returning the points on <see cref="IList{T}"/> - <see cref="XYZ"/></returns>
    private IList<XYZ> GetEndEditPoints(Arc arc, XYZ curveWpfPoint)
    {
        IList<XYZ> bnkResult;

        try
        {
            // curve from the center
            var curve = this.CreateFullCircle(arc);

            var intOnCurv = curve.Project(curveWpfPoint);
            var topInt = intOnCurv.XYZPoint;
            var first = curve.Project(arc.GetEndPoint(0)).Parameter;

            // intOnCurv.Parameter provides the curves target point to use
            var parmDist = intOnCurv.Parameter;

            // +2 pi so always going in the same direction
            if (parmDist < first)
            {
                // The new end is moved above the fixed start's parameter so the midpoint lies
                // between them. Example: start 5.0, end 1.0 becomes 7.28, middle 6.14.
                parmDist += 2 * Math.PI;
            }

            var parm = (first + parmDist) * 0.5;

            var ptReplacementForFirsts = curve.Evaluate(parm, false);

            // Same order as the start edit: start, end, then the point on the arc.
            bnkResult = new List<XYZ> { arc.GetEndPoint(0), topInt, ptReplacementForFirsts };
        }
        catch (Exception)
        {
            bnkResult = new List<XYZ>();
        }

        return bnkResult;
    }
    #endregion

    #region Revit

    /// <summary>
    /// Creates the full circle of the arc
    /// </summary>
    /// <param name="arc">The origin arc</param>
    /// <returns>Returning the circle on <see cref="Curve"/></returns>
    private Curve CreateFullCircle(Arc arc)
    {
        // make a curve from the center
        Curve curve = Arc.Create(
            arc.Center,
            arc.Radius,
            0,
            2 * Math.PI,
            arc.XDirection,
            arc.YDirection);
        return curve;
    }
    #endregion

    #region Revit

    /// <summary>
    /// Computes the preview point for the radius edit
    /// </summary>
    /// <param name="gimModel">The shape</param>
    /// <param name="length">The length</param>
    /// <param name="rike">The modify options</param>
    /// <param name="releType">The draw option</param>
    /// <param name="position">The position</param>
    /// <returns>Returning the preview point on <see cref="XYZ"/></returns>
    protected override XYZ ComputePoint(
                                                CurveShape gimModel,
                                                double length,
                                                CurveModifyOptions rike,
                                                DrawOptions releType,
                                                XYZ position)
    {
        XYZ result;

        bool flag = !releType.Equals(DrawOptions.SphericalEdit);
      
        if (flag)
        {
            result = null;
        }
        else
        {
            // only valid with an arc selected
            var arcScenario =
                gimModel.GetCurves().FirstOrDefault(element => element is Arc) as Arc;

            if (arcScenario == null)
            {
                result = null;
            }
            else
            {
                // Closed or unconnected arcs preview at the new radius along the arc's X direction
                // from the center.
                bool flag2 = this.IsClosedArc(arcScenario) || !this.hasConnectedElements;

                if (flag2)
                {
                    result = arcScenario.Center + arcScenario.XDirection * length;
                }
                else
                {
                    // Connected arcs keep their end points, so the preview is built through both
                    // ends at the given length.
                    result = new CurveDrawingTool4(null).BuildArcFromPoints(arcScenario.GetEndPoint(0), arcScenario.GetEndPoint(1), length, arcScenario.Normal, arcScenario.Evaluate(0, false));
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Applies the edit at the arc center and regenerates the document
    /// </summary>
    /// <param name="item">The references</param>
    /// <param name="point">The point</param>
    /// <param name="releType">The draw option</param>
    protected override void OnApplying(
                                                IList<Reference> item,
                                                XYZ point,
                                                DrawOptions releType)
    {
        var arcScenario = this.GetCurves(item).OfType<Arc>().FirstOrDefault();

        if (arcScenario == null)
        {
            return;
        }

        var distance = arcScenario.Center;
            
        // The edit is applied at the arc center, and the regenerate that follows brings the model
        // up to date before it is read again.
        this.drawingContext.AddCurvesAt(this.uiApplication.ActiveUIDocument, distance);
        this.document.Regenerate();
    }
    #endregion
}
