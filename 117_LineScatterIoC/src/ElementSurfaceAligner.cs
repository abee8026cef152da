/*
 * Moves each element passed as views straight up or down so it sits on the topmost target surface
 * above its location point, raised by an offset. The public Align opens a transaction when the
 * document is not already modifiable. The private Align then resolves the surface references to
 * elements and isolates them in a new 3D view. It casts an upward ray from below all of them at
 * each element's XY. Linked floors, roofs, ceilings, stairs, ramps and topography are first copied
 * into the host as DirectShapes. The temporary view and copies are deleted afterwards, and an
 * element whose ray hits nothing raises a flag that callers read through IsMessagePostingNeeded.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using LineScatterIoC.Entities.FindMyHostManagerNS.SurfaceAlignerNS;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class ElementSurfaceAligner : ISurfaceAligner
{
    private Document document;
    /// <summary>
    /// DirectShapes copied from linked elements during one Align call; ResetIntersectedElements
    /// deletes them all on the success path.
    /// </summary>
    private List<ElementId> createdShapeIds;
    /// <summary>
    /// Reset to false at each Align call and set as soon as any element's ray hits nothing; it is
    /// not cleared again between elements.
    /// </summary>
    private bool messagePostingNeeded;
    /// <summary>
    /// Ray origin height, one unit below the lowest target bounding box; null when no target has a
    /// bounding box in the isolated view.
    /// </summary>
    private double? baseElevation;

    public ElementSurfaceAligner()
    {
    }

    /// <summary>
    /// maximumDistance reaches Intersect as the offset added above the hit surface; it does not
    /// limit the ray length.
    /// </summary>
    public void Align(Autodesk.Revit.DB.Document doc, IEnumerable<Autodesk.Revit.DB.Element> views, IEnumerable<Autodesk.Revit.DB.Reference> surfaces, double maximumDistance)
    {
        document = doc;
        messagePostingNeeded = false;
        createdShapeIds = new List<ElementId>();
        Transaction trans = new Transaction(document);
        // When the caller already holds an open transaction, this one is never started, so the
        // HasStarted check below skips commit and rollback and the changes stay in the caller's
        // transaction.
        bool trans_isNotModifiable = !document.IsModifiable;
        Transaction transaction = trans;
        if (trans_isNotModifiable)
        {
            transaction.Start(StringResolver.mj(-865795866));
        }

        DisableModalFailureHandling(trans);
        // A false result, from no usable targets or no bounding boxes, rolls back the temporary
        // view and copies together with everything else; true commits the moves.
        bool clean = Align(views, surfaces, maximumDistance);
        bool trans_HasStarted = trans.HasStarted();
        if (trans_HasStarted)
        {
            bool flag = clean;
            if (flag)
            {
                trans.Commit();
            }
            else
            {
                trans.RollBack();
            }
        }
    }

    private bool Align(IEnumerable<Autodesk.Revit.DB.Element> views, IEnumerable<Autodesk.Revit.DB.Reference> surfaces, double maximumDistance)
    {
        // ToList forces resolution here, so link copies are created once, before the view is
        // isolated and before they are counted.
        var targetObjects = GetTargetElements(surfaces).ToList();
        bool targetObjects_isEmpty = !CollectionHelper.IsNotNullOrEmpty(targetObjects);
        bool result;
        if (targetObjects_isEmpty)
        {
            result = false;
        }
        else
        {
            Autodesk.Revit.DB.View3D view3D = CreateIsolatedView();
            RunElementsForDirection(view3D, targetObjects);
            // Regenerate so the new copies and the isolation are current before bounding boxes are
            // read and rays are cast.
            document.Regenerate();
            var referenceIntersector = CreateReferenceIntersector(targetObjects, view3D);
            double? lowestElevation = GetLowestElevation(targetObjects, view3D);
            // Example: a lowest box bottom at Z 10 gives a base of 9, so every ray starts below
            // all target geometry.
            baseElevation = lowestElevation.HasValue ? new double?(lowestElevation.Value - 1d) : default(double?);
            if (baseElevation == null)
            {
                result = false;
            }
            else
            {
                foreach (var element in views)
                {
                    Intersect(element, referenceIntersector, maximumDistance);
                }

                // Cleanup runs only on the success path; on the false paths the view and copies
                // stay in place and are undone only when the public Align rolls back its own
                // transaction.
                DeleteView(view3D);
                ResetIntersectedElements();
                result = true;
            }
        }

        return result;
    }

    public bool IsMessagePostingNeeded()
    {
        return messagePostingNeeded;
    }

    private double? GetLowestElevation(List<Autodesk.Revit.DB.Element> targetObjects, Autodesk.Revit.DB.View3D view3D)
    {
        // Null boxes are dropped, so targets without a box in the view do not affect the minimum.
        var list = targetObjects.Select(element => DirectShapeFactory.GetBoundingBox(element, view3D))
            .Where(y => y != null)
            .ToList();

        bool list_isEmpty = !CollectionHelper.IsNotNullOrEmpty(list);
        List<BoundingBoxXYZ> list2 = list;
        double? result;
        if (list_isEmpty)
        {
            result = default(double?);
        }
        else
        {
            result = new double?(list2.Min(bj => bj.Min.Z));
        }

        return result;
    }

    private void RunElementsForDirection(Autodesk.Revit.DB.View3D view3D, IEnumerable<Autodesk.Revit.DB.Element> elements)
    {
        view3D.IsolateElementsTemporary(elements.Select(element => element.Id).ToList());
    }

    private void DisableModalFailureHandling(Transaction trans)
    {
        var failureHandlingOptions = trans.GetFailureHandlingOptions();
        failureHandlingOptions.SetForcedModalHandling(false);
        trans.SetFailureHandlingOptions(failureHandlingOptions);
    }

    private ReferenceIntersector CreateReferenceIntersector(IEnumerable<Autodesk.Revit.DB.Element> targetObjects, Autodesk.Revit.DB.View3D view3D)
    {
        var list = targetObjects.Select(element => element.Id).ToList();
        // Passing the target ids restricts hits to those elements, with any kind of reference
        // counted.
        return new ReferenceIntersector(list, FindReferenceTarget.All, view3D);
    }

    private void ResetIntersectedElements()
    {
        bool createdShapeIds_isEmpty = !CollectionHelper.IsNotNullOrEmpty(createdShapeIds);
        if (createdShapeIds_isEmpty)
        {
        }
        else
        {
            // Removes all link copies in one call; an empty or null list is skipped.
            document.Delete(createdShapeIds);
        }
    }

    private IEnumerable<Autodesk.Revit.DB.Element> GetTargetElements(IEnumerable<Reference> surfaces)
    {
        // ResolveElement yields null when a link copy cannot be built, and those results are
        // filtered out along with invalid elements.
        return from element in surfaces.Select(ResolveElement) where element?.IsValidObject == true select element;
    }

    private Autodesk.Revit.DB.Element CreateShapeFromLink(Reference reference, RevitLinkInstance linkInstance)
    {
        Document linkDocument = linkInstance.GetLinkDocument();
        Autodesk.Revit.DB.Element element = linkDocument.GetElement(reference.LinkedElementId);
        // The link instance's total transform carries the linked geometry into host coordinates,
        // so rays hit it where it appears in the host.
        var list = GetGeometry(element, ((Autodesk.Revit.DB.Instance)linkInstance).GetTotalTransform());
        DirectShape directShape = DirectShapeFactory.CreateDirectShape(list, document);
        bool directShape_isEmpty = directShape == null;
        Autodesk.Revit.DB.Element result;
        if (directShape_isEmpty)
        {
            result = null;
        }
        else
        {
            // Recorded so the copy is deleted once alignment finishes.
            createdShapeIds.Add(directShape.Id);
            result = directShape;
        }

        return result;
    }

    private void Intersect(Autodesk.Revit.DB.Element targetElement, ReferenceIntersector referenceIntersector, double offset)
    {
        double? num = baseElevation;
        var num2 = num;
        if (num2 == null)
        {
            return;
        }

        // Only point-based elements are moved; elements without a LocationPoint return early
        // without raising the message flag.
        var locationPoint = (targetElement?.Location as LocationPoint);
        var point = locationPoint?.Point;
        if (point == null)
        {
            return;
        }

        var origin = new XYZ(point.X, point.Y, baseElevation.Value);
        // Casts straight up from the base height under the element's XY, so target faces at any
        // height above the base can be hit.
        var source = referenceIntersector.Find(origin, XYZ.BasisZ);
        bool flag;
        var list = source.ToList();
        // With no surface above this point, the element stays where it is and the caller is asked
        // to post a message.
        flag = list == null || list.Count == 0;
        if (flag)
        {
            messagePostingNeeded = true;
        }
        else
        {
            // Proximity is the distance from the ray origin, so the largest hit is the topmost
            // surface, at the base height plus that distance: a hit 3 above a base at 9 with point
            // Z 4 and an offset of 0.5 moves the element up 8.5 to land at 12.5.
            double num3 = source.Max(bi => bi.Proximity);
            ElementTransformUtils.MoveElement(document, targetElement.Id, XYZ.BasisZ * (baseElevation.Value + num3 - point.Z + offset));
        }
    }

    private Autodesk.Revit.DB.View3D CreateIsolatedView()
    {
        var viewFamilyType = new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType))
            .Cast<ViewFamilyType>()
            .FirstOrDefault(type => type.ViewFamily == ViewFamily.ThreeDimensional);
        // Uses the first three-dimensional view family type that the collector returns.
        var view = View3D.CreateIsometric(document, viewFamilyType?.Id);
        new LineStyleSetup().VisitView(view);
        return view;
    }

    private void DeleteView(Autodesk.Revit.DB.View3D view3D)
    {
        document.Delete(view3D.Id);
    }

    private List<Autodesk.Revit.DB.GeometryObject> GetGeometry(Autodesk.Revit.DB.Element element, Transform elementTransformation)
    {
        bool isTopography = element is TopographySurface;
        List<Autodesk.Revit.DB.GeometryObject> result;
        if (isTopography)
        {
            Autodesk.Revit.DB.GeometryElement geometryElement = element.get_Geometry(new Options());
            var geometryElement2 = geometryElement.GetTransformed(elementTransformation);
            result = geometryElement2.Where(bh => bh != null).ToList();
        }
        else
        {
            // Floors, roofs, ceilings, stairs and ramp-category elements are copied, and any other
            // linked element gives null geometry.
            bool flag = element is Floor || element is RoofBase
                ||  element is Autodesk.Revit.DB.Ceiling || element is Autodesk.Revit.DB.Architecture.Stairs
                || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ramps;
            if (flag)
            {
                var geometryElement2 = element.get_Geometry(new Options());
                var geometryElement = geometryElement2.GetTransformed(elementTransformation);
                result = geometryElement.Where(bk => bk != null).ToList();
            }
            else
            {
                result = null;
            }
        }

        return result;
    }

    private Autodesk.Revit.DB.Element ResolveElement(Reference reference)
    {
        var element = document.GetElement(reference);
        RevitLinkInstance revitLinkInstance = element as RevitLinkInstance;
        bool flag = revitLinkInstance != null;
        // A link reference resolves to a host copy of the referenced linked element, while host
        // elements are returned unchanged.
        return flag ? CreateShapeFromLink(reference, revitLinkInstance) : element;
    }
}
