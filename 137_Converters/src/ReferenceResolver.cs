/*
 * Turns picked Revit references into contour shapes, choosing the shape type from the referenced
 * element. It searches per-document dictionaries keyed by element and linked-element ids before
 * creating a shape. Initialize must run before any Resolve call, and Release drops the
 * dictionaries. Element and curve shapes are built inside a committed transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

class ReferenceResolver : IDocumentSetup
{
 private readonly CurveResolver curveResolver;
 private readonly ToposolidSettings toposolidSettings;
 private Dictionary<Reference, IContourShape> shapes;
 private Dictionary<Reference, IList<IContourShape>> curveShapes;
 private Document document;

 public ReferenceResolver(CurveResolver curveResolver, ToposolidSettings toposolidSettings)
 {
  this.curveResolver = curveResolver;
  this.toposolidSettings = toposolidSettings;
 }

 public void Initialize(Document document)
 {
  this.document = document;
  // Until this runs, or after Release, the lookups throw because the dictionaries are null.
  shapes = new Dictionary<Reference, IContourShape>();
  curveShapes = new Dictionary<Reference, IList<IContourShape>>();
 }

 public void Release()
 {
  shapes = null;
  curveShapes = null;
 }

 public IContourShape Resolve(Reference reference)
 {
  // A matching cached shape wins. Otherwise a new one is built, and elements of the Mesh kind
  // yield null.
  return FindCachedShape(reference) ?? CreateShape(reference);
 }

 public IContourShape ResolveCurve(Reference reference, Curve curve)
 {
  return FindCachedCurveShape(reference, curve) ?? CreateCurveShape(reference, curve);
 }

 private IContourShape CreateCurveShape(Reference reference, Curve curve)
 {
  var curves = curveResolver.__n566f9f8fc236c7748b510de2(reference, curve);
  using (var tr = new Transaction(document))
  {
   tr.Start(StringTable.oy(1449926640));
   var result = new CurveListProvider(document, reference, curves);
   tr.Commit();
   return result;
  }
 }

 private IContourShape FindCachedCurveShape(Reference reference, Curve curve)
 {
  // Takes the first entry whose key has the same ids, then the first of its shapes accepted by
  // t.m(curve). With no matching key the default pair has a null Value, so the result is null.
  var shape = curveShapes.FirstOrDefault(x => IsSameReference(x.Key, reference)).Value?.FirstOrDefault(t => t.m(curve));
  return shape;
 }

 private IContourShape CreateShape(Reference reference)
 {
  switch (GetShapeKind(reference))
  {
   case bp.Element:
    return CreateElementShape(reference);
   case bp.Line:
    return new TemporaryViewOverride(document, reference);
   default:
    return null;
  }
 }

 private IContourShape CreateElementShape(Reference reference)
 {
  using (var tr = new Transaction(document))
  {
   tr.Start(StringTable.oy(1449926640));
   var result = new GeometryExtractor(document, reference);
   tr.Commit();
   return result;
  }
 }

 private bp GetShapeKind(Reference reference)
 {
  var element = document.GetElement(reference);
  // Order matters. Link instances count as Element first, and toposolids become Line only when the
  // setting call returns true. Then topography counts as Element and everything else as Mesh.
  if (element is RevitLinkInstance) return bp.Element;
  if (toposolidSettings.__nf680ed02dc9f6308fbfed1c0() && IsToposolid(element)) return bp.Line;
  if (element is TopographySurface) return bp.Element;
  return bp.Mesh;
 }

 private bool IsToposolid(Element element)
 {
  return element is Toposolid;
 }

 private IContourShape FindCachedShape(Reference reference)
 {
  // A linear scan is used because references are matched by their ids, not by Reference equality.
  return shapes.FirstOrDefault(x => IsSameReference(x.Key, reference)).Value;
 }

 private bool IsSameReference(Reference x, Reference y)
 {
  // References to the same host element but to different linked elements count as different.
  return x.ElementId.Equals(y.ElementId) && x.LinkedElementId.Equals(y.LinkedElementId);
 }
}
