/*
 * Restricts a Revit element pick to one category and turns each hovered reference's global point
 * into live feedback. AllowReference may move or create a marker element at that point. It then
 * projects the point onto the active view's sketch plane and passes it to the drawer as a preview,
 * with each step in its own transaction. When a ProjectionDirectContext instance exists, the hover
 * also updates that context's last control point on its draw plane and refreshes the view. _point
 * and _element persist between calls, so near-duplicate points are skipped and the marker is moved
 * rather than recreated.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using VelveRa.Data;
using VelveRa.DirectContext;
using System;
using System.Collections.Generic;
using System.Linq;

sealed class ElementSelectionFilter : ISelectionFilter
{
    #region Fields

    private readonly Document _doc;

    private readonly DrawerOptionsStore _drawer;

    private XYZ _point = null;

    private readonly UIDocument _uidocument;

    private readonly ElementCategoryFilter _filter;

    private readonly DrawerOptions _options;

    private Autodesk.Revit.DB.Element _element;

    #endregion Fields

    #region Constructors

    public ElementSelectionFilter(UIDocument uIDocument, DrawerOptionsStore drawer, DrawerOptions options = null)
    {
        _uidocument = uIDocument;
        _doc = uIDocument.Document;
        _drawer = drawer;
        // Element picks pass only if they belong to the category whose id is given here as a fixed
        // number.
        _filter = new ElementCategoryFilter(new ElementId(-2000055));
        _options = options;
    }

    #endregion Constructors

    #region Public Methods

    public bool AllowElement(Autodesk.Revit.DB.Element elem) => _filter.PassesFilter(elem);

    /// <summary>
    /// Revit calls this for each hovered reference. Returning false rejects it, which here happens
    /// only when the view-direction line misses the draw plane.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ point)
    {
        XYZ xYZ = reference.GlobalPoint;
        if (_options?.ShowPreviewPoint ?? false)
        {
            ShowPerviewPoint(xYZ);

        }
        NewPoint(xYZ);

        if (ProjectionDirectContext.Instance != null)
        {
            // The parameter is overwritten with the point where the line through it along the view
            // direction meets the draw plane, so later steps see a point on that plane.
            point = PlaneLineIntersector.IntersectPlaneLine(point, ProjectionDirectContext.Instance.View.ViewDirection,
                ProjectionDirectContext.Instance.DrawPlane.Normal, ProjectionDirectContext.Instance.DrawPlane.Origin);
            if (point == null)
            {
                return false;
            }
            // With one control point the hover adds a second; with more, the last one is replaced
            // so it tracks the cursor. An empty list is left alone.
            if (CollectionUtils.HasItems(ProjectionDirectContext.Instance.ControlPoints))
            {
                if (ProjectionDirectContext.Instance.ControlPoints.Count.Equals(1))
                {
                    ProjectionDirectContext.Instance.ControlPoints.Add(point);
                }
                else
                {
                    ProjectionDirectContext.Instance.ControlPoints[ProjectionDirectContext.Instance.ControlPoints.Count - 1] = point;
                }
                ProjectionDirectContext.Instance.UIDoc?.RefreshActiveView();
            }
        }
        return true;
    }

    #endregion Public Methods

    #region Private Methods

    private void NewPoint(XYZ xYZ)
    {
        if (xYZ == null)
        {
            return;
        }
        XYZ point = ProjectToPlane(xYZ);
        // A hover whose XY position is under 1 unit from the previously accepted point is skipped
        // without redrawing; Z is ignored.
        if (JudgeEmpty(point))
        {
            return;
        }
        _point = point;
        using (Transaction transaction = new Transaction(_doc))
        {
            transaction.Start(string.Empty);
            _drawer.DrawPreview(point);
            transaction.Commit();
        }
    }

    private void ShowPerviewPoint(XYZ xYZ)
    {
        using (Transaction transaction = new Transaction(_doc))
        {
            transaction.Start(string.Empty);

            // While the marker is still valid, its first Point geometry gives its current
            // location, and it is moved by the difference to xYZ. First() throws if the geometry
            // holds no Point.
            if (_element?.IsValidObject ?? false)
            {
                XYZ local = _element.get_Geometry(new Autodesk.Revit.DB.Options() { ComputeReferences = true, IncludeNonVisibleObjects = true }).OfType<Autodesk.Revit.DB.Point>().First().Coord;
                ElementTransformUtils.MoveElement(_doc, _element.Id, xYZ.Subtract(local));
            }
            else
            {
                _element = _doc.ProduceElement(xYZ, string.Empty, BuiltInCategory.OST_GenericModel);
            }
            transaction.Commit();
        }
    }

    private XYZ ProjectToPlane(XYZ point)
    {
        Plane plane = _uidocument.ActiveGraphicalView.SketchPlane.GetPlane();
        Transform transform = JudgeViewDirectionIsOppiste(plane);

        List<XYZ> xYZs = new List<XYZ>() { point, point + _uidocument.ActiveGraphicalView.ViewDirection }.
            Select(transform.Inverse.OfPoint).OrderBy(p => p.Z).ToList();

        // The two points differ only by the view direction, so plane-local Z values within 0.001
        // mean the line runs parallel to the plane and has no intersection.
        if (Math.Abs(xYZs[1].Z - xYZs[0].Z) < 0.001)
        {
            return null;
        }

        // n is the fraction of the way from the lower point to the upper point where local Z
        // reaches 0. For example, Z values -2 and 3 give n = 0.4, and -2 + 5 × 0.4 = 0. The next
        // line builds that point, which is then mapped back to model coordinates.
        double n = (0 - xYZs[0].Z) / (xYZs[1].Z - xYZs[0].Z);
        XYZ xYZ = xYZs[0] + (xYZs[1] - xYZs[0]).Normalize() * xYZs[0].DistanceTo(xYZs[1]) * n;
        return transform.OfPoint(xYZ);
    }

    private Transform JudgeViewDirectionIsOppiste(Plane p)
    {
        Transform trans = Transform.Identity;
        trans.Origin = p.Origin;
        trans.BasisX = p.XVec;
        trans.BasisZ = p.Normal;
        trans.BasisY = trans.BasisX.CrossProduct(trans.BasisZ).Normalize();
        return trans;
    }

    private bool JudgeEmpty(XYZ xYZ)
    {
        return _point != null && FormatPoint(_point).DistanceTo(FormatPoint(xYZ)) < 1;
    }

    private XYZ FormatPoint(XYZ point)
    {
        if (point == null)
        {
            point = new XYZ();
        }
        return new XYZ(point.X, point.Y, 0);
    }

    #endregion Private Methods
}
