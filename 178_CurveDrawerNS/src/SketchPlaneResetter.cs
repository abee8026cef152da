/*
 * Moves a view's sketch plane onto a given plane and then adjusts the sketch grid element that
 * depends on the view. AlignToPlane calls its steps in a fixed order. PrepareView comes first
 * because it sets the document field and the services that the later steps use. The work plane is
 * hidden, then replaced, then the grid is updated, and each of these three steps runs and commits
 * its own transaction. While the new plane is set, six temporary point elements are created and
 * then deleted inside the same transaction.
 */
using Autodesk.Revit.DB;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed partial class SketchPlaneResetter : IViewPlaneAligner
{
    /// <summary>
    /// Raw enum values, used only by ClearParameter and FindSketchGrid.
    /// </summary>
    private const BuiltInParameter SketchGridParameter = (BuiltInParameter)(-1013000);
    private const BuiltInCategory SketchGridCategory = (BuiltInCategory)(-2000055);
    private Document document;
    private IGeometryAssigner geometryAssigner;
    private ILineDrawer lineDrawer;
    public SketchPlaneResetter()
    {
    }
    public void AlignToPlane(View view,Plane plane)
    {
        PrepareView(view);
        HideWorkPlane(view);
        ApplyPlane(view,plane);
        UpdateSketchGrid(view);
    }
    private void UpdateSketchGrid(View view)
    {
        using (Transaction transaction = new Transaction(document))
        {
            // FindSketchGrid may return null, and ClearParameter handles that. Draw is
            // called with the grid's Id first when a grid exists.
            transaction.Start(StringCache.Get(1629213374));
            Element sketchGrid = FindSketchGrid(view);
            if (sketchGrid != null)
            {
                lineDrawer.Draw(sketchGrid.Id, view);
            }
            ClearParameter(sketchGrid);
            transaction.Commit();
        }
    }
    private void ClearParameter(Element element)
    {
        Boolean isMissing=element==null;
        if (isMissing)
        {
        }
        else
        {
            Parameter parameter = element.get_Parameter(SketchGridParameter);
            if (parameter != null)
            {
                // The parameter is cleared only when both the element and the parameter exist.
                parameter.Set(0.0);
            }
        }
    }
    private void ApplyPlane(View view,Plane plane)
    {
        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start(StringCache.Get(1629213374));
            // This captures the plane in place before RotateSketchPlane replaces view.SketchPlane.
            SketchPlane sketchPlane = view.SketchPlane;
            RotateSketchPlane(sketchPlane,view);
            IList<ElementId> markers = CreateMarkers();
            // The plane passed in is wrapped in a new SketchPlane, and ResetSketchPlane then
            // creates another copy of it for the view.
            ResetSketchPlane(view,SketchPlane.Create(view.Document , plane));
            // The markers are deleted in the same transaction that created them, so they are gone
            // when it commits.
            DeleteElements(markers);
            transaction.Commit();
        }
    }
    private void HideWorkPlane(View view)
    {
        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start(StringCache.Get(1629213391));
            try
            {
                // Exceptions from hiding are ignored so that the transaction still commits.
                view.HideActiveWorkPlane();
            }
            catch
            {
            }
            transaction.Commit();
        }
    }
    private void DeleteElements(IList<ElementId> elementIds)
    {
        // Document.Delete is skipped when there are no ids.
        Boolean isEmpty=!elementIds.Any();
        if (isEmpty)
        {
        }
        else
        {
            document.Delete(elementIds);
        }
    }
    private void ResetSketchPlane(View view,SketchPlane sketchPlane)
    {
        // Shows the work plane again, which HideWorkPlane hid earlier in AlignToPlane.
        view.ShowActiveWorkPlane();
        Plane source = sketchPlane.GetPlane();
        // Rebuilds the plane from its origin and X and Y axes, so the normal comes from XVec ×
        // YVec.
        Plane plane = Plane.CreateByOriginAndBasis(source.Origin, source.XVec, source.YVec);
        SketchPlane created = SketchPlane.Create(document, plane);
        view.SketchPlane = created;
    }
    private IList<ElementId> CreateMarkers()
    {
        // Each point becomes a Point, and geometryAssigner turns it into an element whose id is
        // collected.
        IList<ElementId> markers = GetMarkerPoints().Select(new Func<XYZ, Point>(Point.Create)).Select(geometryAssigner.AssignGeometry).ToList();
        return markers;
    }
    private IList<XYZ> GetMarkerPoints()
    {
        // Six points, one on each positive and one on each negative axis, at a distance of 29999
        // from the origin.
        IList<XYZ> points = new List<XYZ>() {
            new XYZ(0.0, 0.0, -29999),
            new XYZ(-29999, 0.0, 0.0),
            new XYZ(0.0, 29999, 0.0),
            new XYZ(29999, 0.0, 0.0),
            new XYZ(0.0, -29999, 0.0),
            new XYZ(0.0, 0.0, 29999) };
        return points;
    }
    private Element FindSketchGrid(View view)
    {
        // Returns the first dependent element of that category, or null when there is none.
        Element sketchGrid = view.GetDependentElements(new ElementCategoryFilter(SketchGridCategory)).Select(document.GetElement).FirstOrDefault();
        return sketchGrid;
    }
    private void RotateSketchPlane(SketchPlane sketchPlane,View view)
    {
        XYZ normal = GetRotatedNormal(sketchPlane);
        Plane plane = Plane.CreateByNormalAndOrigin(normal, sketchPlane.GetPlane().Origin);
        SketchPlane created = SketchPlane.Create(document, plane);
        view.SketchPlane = created;
    }
    private XYZ GetRotatedNormal(SketchPlane sketchPlane)
    {
        Plane plane = sketchPlane.GetPlane();
        // Rotates the normal a quarter turn about the plane's Y axis. For example, a normal of
        // (0,0,1) with YVec (0,1,0) becomes (1,0,0).
        Transform rotation = Transform.CreateRotation(plane.YVec, Math.PI / 2.0);
        XYZ normal = rotation.OfVector(plane.Normal);
        return normal;
    }
    private static class PointFactories
    {
        public static Func<XYZ, Point> CreatePoint;
    }

    /// <summary>
    /// Works on the view's document, with the drawer's line drawer and shape builder.
    /// </summary>
    private void PrepareView(View view)
    {
        // The document is reset on every call, while the services are fetched only once for each
        // instance.
        document = view.Document;
        lineDrawer ??= ServiceLocator.Get<ILineDrawer>();
        geometryAssigner ??= ServiceLocator.Get<IGeometryAssigner>();
    }
}
