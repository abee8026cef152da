/*
 * Zooms the active view to fit a cached bounding box as seen from a given direction. SetRegion
 * stores a pair of directions, and HasRegion reports whether a pair is waiting. ZoomToRegion uses
 * the pair once and clears it in every case, so each zoom needs a new SetRegion call. The box
 * corners, padded by one unit, are moved into view-aligned coordinates, their extent is found, and
 * two opposite corners are mapped back to model space for ZoomAndCenterRectangle.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class ViewZoomFitter
{
    private readonly BoundingBoxCache _boundingBoxCache;
    private XYZ _viewDirection;
    private XYZ _rightDirection;
    private UIDocument _uiDocument;

    public ViewZoomFitter(UIDocument uiDocument, BoundingBoxCache boundingBoxCache)
    {
        this._uiDocument = uiDocument;
        this._boundingBoxCache = boundingBoxCache;
    }

    public void SetRegion(XYZ viewDirection, XYZ rightDirection)
    {
        this._viewDirection = viewDirection;
        this._rightDirection = rightDirection;
    }

    public bool HasRegion()
    {
        return this._viewDirection != null && this._rightDirection != null;
    }

    public void ZoomToRegion()
    {
        // Any exception is swallowed, leaving the view as it was. The finally block clears the
        // region whether or not the zoom succeeded.
        try
        {
            if (this._viewDirection == null || this._rightDirection == null)
            {
                return;
            }

            // Only the open UIView matching the active view's id is used. If there is none, the
            // method returns.
            UIView uiView = this.FindActiveUIView(this._uiDocument);

            if (uiView == null)
            {
                return;
            }

            BoundingBoxXYZ boundingBoxXyz = this._boundingBoxCache.GetBoundingBox(uiView.ViewId);
            IList<XYZ> vertices = this.GetCorners(boundingBoxXyz);
            Transform transform = this.CreateViewTransform(this._viewDirection, this._rightDirection);
            // The corners are moved into view space, where X points right, Y points up and Z
            // points toward the viewer.
            List<XYZ> list = vertices.Select(point => transform.OfPoint(point)).ToList();
            XYZ xyz1 = this.GetMin(list);
            XYZ xyz2 = this.GetMax(list);
            // This point takes the minimum X and Y with the maximum Z, so both rectangle corners
            // lie on the plane nearest the viewer. For example, an extent from (0,0,-5) to
            // (10,6,3) gives the corners (0,0,3) and (10,6,3).
            XYZ xyz3 = new XYZ(xyz1.X, xyz1.Y, xyz2.Z);
            XYZ xyz4 = transform.Inverse.OfPoint(xyz3);
            XYZ xyz5 = transform.Inverse.OfPoint(xyz2);
            uiView.ZoomAndCenterRectangle(xyz4, xyz5);
        }
        catch (Exception)
        {
        }
        finally
        {
            this._viewDirection = null;
            this._rightDirection = null;
        }
    }

    private UIView FindActiveUIView(UIDocument uiDocument)
    {
        return uiDocument.GetOpenUIViews().FirstOrDefault(view => view.ViewId == uiDocument.ActiveView.Id);
    }

    private XYZ GetMax(List<XYZ> points)
    {
        double x = points.Max(point => point.X);
        double y = points.Max(point => point.Y);
        double z = points.Max(point => point.Z);
        return new XYZ(x, y, z);
    }

    private XYZ GetMin(List<XYZ> points)
    {
        double x = points.Min(point => point.X);
        double y = points.Min(point => point.Y);
        double z = points.Min(point => point.Z);
        return new XYZ(x, y, z);
    }

    /// <summary>
    /// Builds the view frame with X as the right direction, Z as the reverse of the view direction
    /// and Y as Z cross X, normalized. For a view direction of (0,0,-1) with right (1,0,0), this
    /// gives Z=(0,0,1) and Y=(0,1,0). The inverse is returned so that it maps model points into
    /// view space.
    /// </summary>
    private Transform CreateViewTransform(XYZ viewDirection, XYZ rightDirection)
    {
        Transform transform = Transform.Identity;
        transform.BasisX = rightDirection;
        transform.BasisZ = viewDirection.Negate();
        transform.BasisY = viewDirection.Negate().CrossProduct(rightDirection).Normalize();
        return transform.Inverse;
    }

    private IList<XYZ> GetCorners(BoundingBoxXYZ box)
    {
        // Each side is padded by one unit, so a 10 by 10 by 10 box becomes 12 by 12 by 12.
        double minX = box.Min.X - 1d;
        double minY = box.Min.Y - 1d;
        double minZ = box.Min.Z - 1d;
        double maxX = box.Max.X + 1d;
        double maxY = box.Max.Y + 1d;
        double maxZ = box.Max.Z + 1d;

        return new List<XYZ>()
        {
            new XYZ(minX, minY, minZ),
            new XYZ(maxX, minY, minZ),
            new XYZ(maxX, maxY, minZ),
            new XYZ(minX, maxY, minZ),
            new XYZ(minX, minY, maxZ),
            new XYZ(maxX, minY, maxZ),
            new XYZ(maxX, maxY, maxZ),
            new XYZ(minX, maxY, maxZ)
        };
    }

    /// <summary>
    /// Grows the first box in place and returns it. Only the other box's Min and Max are folded in.
    /// For example, (0,0,0)-(1,1,1) expanded by (-2,0.5,0)-(0.5,3,0.5) becomes (-2,0,0)-(1,3,1).
    /// </summary>
    public BoundingBoxXYZ ExpandBox(BoundingBoxXYZ box, BoundingBoxXYZ other)
    {
        this.ExpandBox(box, other.Min);
        this.ExpandBox(box, other.Max);
        return box;
    }

    private void ExpandBox(BoundingBoxXYZ p, XYZ h)
    {
        // Min and Max are adjusted separately on each axis, so a point inside the box leaves the
        // box unchanged.
        p.Min = new XYZ(Math.Min(p.Min.X, h.X), Math.Min(p.Min.Y, h.Y), Math.Min(p.Min.Z, h.Z));
        p.Max = new XYZ(Math.Max(p.Max.X, h.X), Math.Max(p.Max.Y, h.Y), Math.Max(p.Max.Z, h.Z));
    }
}
