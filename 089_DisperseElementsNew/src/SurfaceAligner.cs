using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using DisperseElementsNew.Common;
using DisperseElementsNew.InterfaceManagerNS;
using DisperseElementsNew.FindMyHostManagerNS.SurfaceAlignerNS;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Lifts each element with a point location onto the highest chosen host surface above it. A probe
/// height sits one foot below the lowest host, and a ray is cast straight up from there at each
/// element's XY.
/// </summary>
internal sealed class SurfaceAligner : ISurfaceAligner
{
    /// <summary>
    /// One foot of extra drop below the lowest host bounding box. It is subtracted from the minimum
    /// Z so that the upward ray starts strictly under every host.
    /// </summary>
    private const double Flat = 1;
    private Document doc;
    private List<ElementId> elementIds;
    private bool isMessagePostingNeeded;
    private double? minHeight;

    /// <summary>
    /// Opens its own transaction only when the document is not already inside one. When a caller's
    /// transaction is open, commit and rollback are left to that caller.
    /// </summary>
    public void Align(Document doc, IEnumerable<Element> elements, IEnumerable<Reference> hostReferences, double angleTolerance)
    {
        this.doc = doc;
        isMessagePostingNeeded = false;
        elementIds = new List<ElementId>();
        Transaction t = new Transaction(this.doc);
        if (!this.doc.IsModifiable)
        {
            t.Start(ConstantPool.GetString(469151960));
        }

        // Turns off forced modal failure handling so that warnings raised while moving elements do
        // not block with a dialog.
        SetFailureHandlingOptions(t);

        bool result = Align(elements, hostReferences, angleTolerance);

        // Rolls back when no host was resolved or no host had a bounding box in the probe view.
        // Everything else in the temporary view and DirectShape work is then discarded, so nothing
        // is left behind.
        if (t.HasStarted())
        {
            if (result)
            {
                t.Commit();
            }
            else
            {
                t.RollBack();
            }
        }
    }

    private bool Align(IEnumerable<Element> elements, IEnumerable<Reference> hostReferences, double angleTolerance)
    {
        // Linked hosts are copied into this document here as DirectShapes. This has to happen
        // before the view and intersector are built, so that their ids can be isolated and
        // targeted.
        var hosts = GetReferencedElements(hostReferences).ToList();
        if (!hosts.Any())
            return false;

        // A fresh isometric view is created for the probe. The intersector then sees the hosts in
        // a known default state, whatever the user's views hide.
        var view3d = GetView3D();
        TemporaryIsolate(view3d, hosts);
        // Regenerates so the isolation and the newly created DirectShapes are reflected before
        // bounding boxes are read and rays are cast.
        doc.Regenerate();
        var referenceIntersector = GetReferenceIntersector(hosts, view3d);
        // Финт с понижением на фут нужен, потому что нафиг непонятно как Revit работает и если пересекать в одну 
        // и ту же точку не понижая, то ничего не находит из-за того, что русла направлены в разные стороны.
        minHeight = GetMinHeight(hosts, view3d) - Flat;

        if(minHeight is null)
            return false;

        foreach (var el in elements)
        {
            Align(el, referenceIntersector, angleTolerance);
        }

        UnIsolate(view3d);
        DeleteTemporaryElements();
        return true;
    }

    public bool IsMessagePostingNeeded()
    {
        return isMessagePostingNeeded;
    }

    /// <summary>
    /// Returns null when no host has a bounding box in the view, for example when a linked host
    /// produced no usable geometry.
    /// </summary>
    private double? GetMinHeight(List<Element> elements, View3D view3d)
    {
        var bboxes = elements.Select(el => el.get_BoundingBox(view3d)).Where(bbox => bbox is not null).ToList();

        if (!bboxes.Any())
            return null;

        return bboxes.Min(bbox => bbox.Min.Z);
    }

    private void TemporaryIsolate(View3D view3d, IEnumerable<Element> hosts)
    {
        view3d.IsolateElementsTemporary(hosts.Select(el => el.Id).ToList());
    }

    private void SetFailureHandlingOptions(Transaction t)
    {
        var failureOptions = t.GetFailureHandlingOptions();
        failureOptions.SetForcedModalHandling(false);
        t.SetFailureHandlingOptions(failureOptions);
    }

    /// <summary>
    /// Targets only the host ids with FindReferenceTarget.All. Faces and meshes of the isolated
    /// hosts are hit, and the elements being moved never are.
    /// </summary>
    private ReferenceIntersector GetReferenceIntersector(IEnumerable<Element> hosts, View3D view3d)
    {
        ReferenceIntersector referenceIntersector = new ReferenceIntersector(hosts.Select(el => el.Id).ToList(), FindReferenceTarget.All, view3d);
        return referenceIntersector;
    }

    /// <summary>
    /// Removes the DirectShape copies of linked hosts once all rays have been cast. They exist only
    /// as ray targets.
    /// </summary>
    private void DeleteTemporaryElements()
    {
        if (!elementIds.Any()) return;

        doc.Delete(elementIds);
    }

    private IEnumerable<Element> GetReferencedElements(IEnumerable<Reference> references)
    {
        // References that resolve to nothing, or to linked elements with no supported geometry,
        // are dropped rather than failing the whole run.
        var hosts = references.Select(GetElementByReference).Where(el => el is not null);
        return hosts;
    }

    // Если Reference попадает на элемент, который связан 
    // с документом через связь, то объект, полученный по
    // ссылке c помощью  Linked Reference - временный объект, 
    // который не имеет в себе геометрических данных.
    // В этом случае нам нужно скопировать геометрию исходного 
    // объекта и поместить её в текущий документ в виде DirectShape.
    private Element GetElementFromLink(Reference reference, RevitLinkInstance link)
    {
        Document linkedDocument = link.GetLinkDocument();
        var linkedElement = linkedDocument.GetElement(reference.LinkedElementId);
        var geometry = GetGeometries(linkedElement, link.GetTotalTransform());
        var directShape = GeomUtils.CreateDirectShape(geometry, doc);

        if (directShape is null)
            return null;

        elementIds.Add(directShape.Id);
        return directShape;
    }

    /// <summary>
    /// Topography keeps only solids. Floors, roofs, ceilings, stairs and ramps keep only meshes.
    /// Any other category returns null, and CreateDirectShape then decides the outcome.
    /// </summary>
    private List<GeometryObject> GetGeometries(Element hostElement, Transform transform)
    {
        if (hostElement is TopographySurface)
        {
            var 
                geometryElement = hostElement.get_Geometry(new Options());
                var transformedGeometryElement = geometryElement.GetTransformed(transform);
            var geometry = transformedGeometryElement.Where(po => po is Solid).ToList();
            return geometry;
        }

        // Ramps have no dedicated API class here, so they are matched by built-in category
        // instead.
        if (hostElement is Floor || hostElement is RoofBase || hostElement is Ceiling || hostElement is Stairs || hostElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ramps)
        {
            var 
                geometryElement = hostElement.get_Geometry(new Options());
                var transformedGeometryElement = geometryElement.GetTransformed(transform);
            var geometry = transformedGeometryElement.Where(po => po is Mesh).ToList();
            return geometry;
        }

        return null;
    }

    private Element GetElementByReference(Reference reference)
    {
        var element = doc.GetElement(reference);

        if (element is RevitLinkInstance link) return GetElementFromLink(reference, link);

        return element;
    }

    /// <summary>
    /// Elements without a LocationPoint, such as line-based ones, are left where they are.
    /// </summary>
    private void Align(Element el, ReferenceIntersector referenceIntersector, double angleTolerance)
    {
        if(minHeight is null) return;

        if (el?.Location is not LocationPoint lp)
            return;

        // Starts at the element's XY but at the shared probe height. This way every ray begins
        // below all hosts, no matter where the element currently sits.
        XYZ start = new XYZ(lp.Point.X, lp.Point.Y, (double)minHeight);
        var references = referenceIntersector.Find(start, XYZ.BasisZ);

        // A miss means no host lies above this point. The element stays in place and a message is
        // flagged for the caller.
        if (!references.Any())
        {
            isMessagePostingNeeded = true;
            return;
        }

        // Proximity is the distance from the start along +Z, so the largest value is the highest
        // surface hit. The element is moved by the target height minus its current Z, plus
        // angleTolerance as an extra vertical offset. For example, a probe at Z=-1, a hit with
        // proximity 11 and an element at Z=3 gives a move of 7 + angleTolerance. That lands at
        // the probe height plus the proximity, the height of the surface hit.
        var height = (double)minHeight + references.Max(reference => reference.Proximity);
        ElementTransformUtils.MoveElement(doc, el.Id, XYZ.BasisZ * (height - lp.Point.Z + angleTolerance));
    }

    private View3D GetView3D()
    {
        var threeDViewFamilyType = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(viewFamilyType => viewFamilyType.ViewFamily == ViewFamily.ThreeDimensional);
        // If no 3D view family type exists, a null id is passed on to CreateIsometric.
        var view3d = View3D.CreateIsometric(doc, threeDViewFamilyType?.Id);

        var interfaceManager = new InterfaceManager();
        interfaceManager.ResetToDefault(view3d);

        return view3d;
    }

    private void UnIsolate(View3D view3d)
    {
        doc.Delete(view3d.Id);
    }
}
