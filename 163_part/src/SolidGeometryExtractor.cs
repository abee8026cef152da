/*
 * Finds which obstacle elements in a Revit view intersect solids extruded from the sketch profiles
 * of source elements, and returns the obstacles' own references. The work runs inside a
 * transaction or sub-transaction that is rolled back, because topography surfaces and qualifying
 * toposolids are briefly rebuilt as DirectShapes in the host document so that the intersection
 * filter can test them. Obstacles are grouped as host references or by link instance. Source
 * solids are moved into each link's coordinates, and hits are turned back into link references
 * before being mapped to the caller's references. The hasCreatedShapes field is reset on each call
 * and decides whether the document is regenerated before solids are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS;
using PlantingAreaSchedule.Entities.MeshToSolidCreatorNS;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

sealed class SolidGeometryExtractor : ExtractorBase
{
  /// <summary>
  /// Turns triangulated topography meshes into solids for the temporary DirectShapes.
  /// </summary>
  readonly IMeshToSolidCreator meshToSolidCreator;
  readonly ApplicationBase application;
  /// <summary>
  /// Set when any DirectShape is created during a call, so CollectReferences knows a regeneration
  /// is needed.
  /// </summary>
  bool hasCreatedShapes;

  public SolidGeometryExtractor(IMeshToSolidCreator meshToSolidCreator,
      ApplicationBase application)
  {
    this.meshToSolidCreator = meshToSolidCreator;
    this.application = application;
  }

  /// <summary>
  /// Returns an empty list when the id does not resolve to a View or when either reference list is
  /// null or empty; otherwise delegates to Export.
  /// </summary>
  public IList<Reference> ResolveReferences(Document document,
      ElementId viewId,
      IList<Reference> sources,
      IList<Reference> obstacles)
  {
    // Reset first so that shapes created by an earlier call do not force a regeneration in this
    // one.
    hasCreatedShapes = false;

    var view = document.GetElement(viewId) as View;

    if (view == null)
    {
      return new List<Reference>();
    }

    if (sources == null || !sources.Any())
    {
      return new List<Reference>();
    }

    if (obstacles == null || !obstacles.Any())
    {
      return new List<Reference>();
    }

    return Export(view, sources, obstacles);
  }

  IList<Reference> Export(View view,
    IList<Reference> sources,
    IList<Reference> obstacles)
  {
    // An already modifiable document means a transaction is open, and a new Transaction cannot
    // start while one is open, so a SubTransaction is nested inside it instead.
    if (view.Document.IsModifiable)
    {
      return ExportInSubTransaction(view, sources, obstacles);
    }

    return ExportInTransaction(view, sources, obstacles);
  }

  IList<Reference> ExportInSubTransaction(View view,
      IList<Reference> sources,
      IList<Reference> obstacles)
  {
    using var subTransaction = new SubTransaction(view.Document);
    subTransaction.Start();

    var result = CollectReferences(view, sources, obstacles);

    // Rolling back discards the DirectShapes and the regeneration; the result already holds the
    // caller's original references, so it stays usable afterwards.
    subTransaction.RollBack();

    return result;
  }

  IList<Reference> ExportInTransaction(View view,
      IList<Reference> sources,
      IList<Reference> obstacles)
  {
    using var transaction = new Transaction(view.Document);
    transaction.Start(StringDecoder.xy(-934435396));

    var result = CollectReferences(view, sources, obstacles);

    // As in the sub-transaction path, every model change made while collecting is undone.
    transaction.RollBack();

    return result;
  }

  IList<Reference> CollectReferences(View view,
      IList<Reference> sources,
      IList<Reference> obstacles)
  {
    var document = view.Document;

    var sourceElements = GetSourceElements(view, sources);
    var obstacleElements = GetSourceElements(view, obstacles);

    // Obstacles that also appear among the sources are dropped, so a source is not tested against
    // itself.
    var targetElements = GetTargetElements(sourceElements, obstacleElements);

    if (!targetElements.Any())
    {
      return new List<Reference>();
    }

    // Example: if the boxes span z from 10 to 13, the bounds become 9 and 14.
    var (lowerBound, upperBound) = GetViewCropBounds(sourceElements, targetElements);

    // Keys are the references actually tested, which is a new DirectShape reference for topography
    // and otherwise the reference itself; values are the original obstacle references handed back
    // to the caller.
    var referenceMap = GetReferences(document,
        targetElements.Select(element => element.GetReference()).ToList());

    // Regeneration gives the new DirectShapes current geometry before the intersection filters
    // run.
    if (hasCreatedShapes)
    {
      document.Regenerate();
    }

    var solids = sourceElements
        .SelectMany(element => GetTargetSolids(element, document,
            lowerBound, upperBound))
        .ToList();

    // A reference hit by several solids appears several times, so after mapping back to the
    // originals Distinct with ReferenceComparer keeps one of each.
    var references = GroupObstaclesByLinks(referenceMap.Keys.ToList())
        .SelectMany(group => ExportObstaclesSolids(group, document, solids))
        .ToList()
        .Select(reference => GetSameReferenceFrom(reference, referenceMap))
        .Distinct(new ReferenceComparer())
        .ToList();

    return references;
  }

  (double, double) GetViewCropBounds(
      IList<ElementViewBounds> sourceElements,
      IList<ElementViewBounds> targetElements)
  {
    var boundingBoxes = sourceElements.Concat(targetElements).Select(element => element.GetBoundingBox())
        .Where(boundingBox => boundingBox is not null)
        .ToList();

    var lowerBound = boundingBoxes.Min(boundingBox => boundingBox.Min.Z) - 1;
    var upperBound = boundingBoxes.Max(boundingBox => boundingBox.Max.Z) + 1;

    return (lowerBound, upperBound);
  }

  Reference GetSameReferenceFrom(Reference reference,
      Dictionary<Reference, Reference> referenceMap)
  {
    var comparer = new ReferenceComparer();

    // When no key matches, FirstOrDefault gives a default pair, so the result is null.
    return referenceMap
        .FirstOrDefault(pair => comparer.Equals(pair.Key, reference)).Value;
  }

  IList<Reference> ExportObstaclesSolids(IList<Reference> references,
      Document document,
      List<Solid> solids)
  {
    if (!references.Any())
    {
      return new List<Reference>();
    }

    // The first reference alone picks the document, which holds because every group is either all
    // host references or all from one link instance.
    var (sourceDocument, transform, elementIds, linkInstance) = GetDocument(document, references);

    // The inverse link transform moves the source solids from host coordinates into the link's
    // coordinates; for host groups the identity leaves them unchanged.
    var transformedSolids = solids
        .Select(solid => SolidUtils.CreateTransformed(solid, transform))
        .ToList();

    var result = new List<Reference>();

    foreach (var solid in transformedSolids)
    {
      var filter = new ElementIntersectsSolidFilter(solid);

      // The collector is limited to this group's element ids, so only the obstacles themselves are
      // tested against each solid.
      var intersecting = new FilteredElementCollector(sourceDocument, elementIds)
          .WherePasses(filter)
          .ToElements()
          .Select(element => new Reference(element))
          .ToList();

      if (intersecting.Any())
      {
        // Hits found in a link document are turned back into link references through the instance,
        // which matches the form of the map keys.
        var converted = linkInstance is null ?
            intersecting.ToList() :
            intersecting.Select(reference => reference.CreateLinkReference(linkInstance)).ToList();

        var found = converted;

        result.AddRange(found);
      }
    }

    return result;
  }

  (Document, Transform, IList<ElementId>, RevitLinkInstance)
      GetDocument(Document document,
      IList<Reference> references)
  {
    // A link reference's ElementId is the link instance, so GetElement yields a RevitLinkInstance
    // for linked groups and something else for host groups.
    var linkInstance = document.GetElement(references[0]) as RevitLinkInstance;

    if (linkInstance is not null)
    {
      return (linkInstance.GetLinkDocument(),
          linkInstance.GetTotalTransform().Inverse,
          references.Select(reference => reference.LinkedElementId).ToList(),
          linkInstance);
    }

    return (document,
        Transform.Identity,
        references.Select(reference => reference.ElementId).ToList(),
        null);
  }

  IList<IList<Reference>> GroupObstaclesByLinks(
      IList<Reference> references)
  {
    // Host references have no linked element id. This includes DirectShapes made from linked
    // topography, because they live in the host document.
    var hostReferences = references
        .Where(reference => reference.LinkedElementId == ElementId.InvalidElementId)
        .ToList();

    // Linked references share their link instance's ElementId, so grouping by it gives one group
    // per link instance.
    var linkGroups = references
        .Except(hostReferences)
        .GroupBy(reference => reference.ElementId)
        .Select(group => (IList<Reference>)group
            .ToList())
        .ToList();

    var groups = new List<IList<Reference>> { hostReferences }.Concat(linkGroups);

    // An empty host group is dropped here.
    return groups
        .Where(group => group.Any())
        .ToList();
  }

  IList<Solid> GetTargetSolids(ElementViewBounds element,
      Document document,
      double lowerBound,
      double upperBound)
  {
    // Sketches that depend on the source element supply its boundary profiles; an element without
    // sketches adds no solids.
    var sketches = document
        .GetElement(element.GetReference())
        .GetDependentElements(new ElementClassFilter(typeof(Sketch)))
        .Select(document.GetElement)
        .OfType<Sketch>()
        .ToList();

    return sketches
        .SelectMany(sketch => sketch.Profile.Cast<CurveArray>())
        .SelectMany(profile => GetFloorSlabSolids(profile, lowerBound, upperBound))
        .Where(solid => solid is not null)
        .ToList();
  }

  IList<Solid> GetFloorSlabSolids(CurveArray profile,
      double lowerBound,
      double upperBound)
  {
    var curves = profile
        .Cast<Curve>()
        .ToList();

    // CurveChainBuilder arranges each profile's curves into loops, and each loop becomes one
    // extrusion.
    return new CurveChainBuilder().ChainCurves(curves)
        .Select(loop => GetFloorSlabSolid(loop, lowerBound, upperBound))
        .ToList();
  }

  Solid GetFloorSlabSolid(IList<Curve> curves,
      double lowerBound,
      double upperBound)
  {
    try
    {
      var areCurvesAdjusted = GetAdjustedCurveIfNecessary(curves);

      // The z of the first tessellated point of the first curve is taken as the loop's height.
      var floorFace = areCurvesAdjusted
                      .FirstOrDefault()
                      .Tessellate()
                      .First()
                      .Z;

      // Example: with a lowerBound of 9 and a loop at z = 10 the offset is -1, so the loop drops
      // to 9 and is extruded 14 - 9 = 5 upward, covering the whole padded range.
      var offsetTreshold = XYZ.BasisZ * (lowerBound - floorFace);

      var translation = Transform
          .CreateTranslation(offsetTreshold);

      var curveLoop = CurveLoop.Create(areCurvesAdjusted);

      curveLoop.Transform(translation);

      return GeometryCreationUtilities
          .CreateExtrusionGeometry(
             new List<CurveLoop> { curveLoop },
             XYZ.BasisZ,
             upperBound - lowerBound);
    }
    catch (Exception)
    {
      // Any failure, such as an empty loop giving a null first curve or an invalid loop, gives
      // null, which GetTargetSolids filters out.
      return null;
    }
  }

  IList<Curve> GetAdjustedCurveIfNecessary(IList<Curve> curves)
  {
    // Loops made of several curves pass through unchanged.
    var isNotSingleCurve = curves.Count != 1;

    if (isNotSingleCurve)
    {
      return curves;
    }

    // A lone curve, such as a full circle, is cloned and bounded over parameters 0 to π and π to
    // 2π, which gives two halves that CurveLoop.Create can join.
    var curve = curves[0];
    var firstHalf = curve.Clone();
    firstHalf.MakeBound(0, Math.PI);

    var secondHalf = curve.Clone();
    secondHalf.MakeBound(Math.PI, 2 * Math.PI);

    return new List<Curve> { firstHalf, secondHalf };
  }

  IList<ElementViewBounds> GetTargetElements(IList<ElementViewBounds> sourceElements,
      IList<ElementViewBounds> obstacleElements)
  {
    return obstacleElements.Where(element => !sourceElements.Contains(element)).ToList();
  }

  IList<ElementViewBounds> GetSourceElements(View view,
      IList<Reference> references)
  {
    return references.Select(reference => new ElementViewBounds(view, reference)).ToList();
  }

  Dictionary<Reference, Reference> GetReferences(
     Document document,
     IList<Reference> references)
  {
    return references
        .ToDictionary(
            reference => ConvertReference(document, reference),
            reference => reference);
  }

  Reference ConvertReference(Document document,
      Reference reference)
  {
    var element = document.GetElement(reference);

    // A linked reference resolves in the host to its link instance, so the real element is looked
    // up in the link document.
    if (element is RevitLinkInstance linkInstance)
    {
      return ConvertReferenceFromLink(document, reference, linkInstance);
    }

    return ConvertReferenceFromHost(document, reference, element);
  }

  Reference ConvertReferenceFromLink(Document document,
      Reference reference,
      RevitLinkInstance linkInstance)
  {
    var linkDocument = linkInstance.GetLinkDocument();

    var linkedElement = linkDocument.GetElement(reference.LinkedElementId);

    var isTopography = IsTopographySurface(linkedElement);

    if (!isTopography)
    {
      return reference;
    }

    // The link's total transform brings the meshes into host coordinates, because the DirectShape
    // is created in the host document.
    var transform = linkInstance.GetTotalTransform();

    var directShape = ExportAsDirectShape(document, linkedElement, transform);

    return new Reference(directShape);
  }

  Reference ConvertReferenceFromHost(Document document,
      Reference reference,
      Element element)
  {
    var hostDocument = document;

    var isTopography = IsTopographySurface(element);

    if (!isTopography)
    {
      return reference;
    }

    var directShape = ExportAsDirectShape(hostDocument, element, Transform.Identity);

    return new Reference(directShape);
  }

  bool IsTopographySurface(Element element)
  {
    // A TopographySurface always qualifies; a Toposolid qualifies only when the application
    // supports toposolids and IsToposolid accepts it.
    return element is Autodesk.Revit.DB.Architecture.TopographySurface ||
        (application.SupportsToposolid() &&
        IsToposolid(element));
  }

  bool IsToposolid(Element element)
  {
    if (element is not Autodesk.Revit.DB.Toposolid toposolid)
    {
      return false;
    }

    // Only a toposolid whose HostTopoId is a valid id counts.
    return !toposolid.HostTopoId.Equals(ElementId.InvalidElementId);
  }

  DirectShape ExportAsDirectShape(Document document,
      Element element,
      Transform transform)
  {
    // This flag makes CollectReferences regenerate the document before it builds solids.
    hasCreatedShapes = true;

    var meshes = GetMeshesFromElement(element, transform);
    var solids = GetSolidsFromMeshes(meshes);

    var directShape = DirectShape.CreateElement(document,
        new ElementId(BuiltInCategory.OST_GenericModel));

    // A mesh that yields no solids leaves the DirectShape with empty geometry, which the
    // intersection filter then cannot hit.
    directShape.SetShape(solids.Cast<GeometryObject>().ToList());

    return directShape;
  }

  IList<Mesh> GetMeshesFromElement(
      Element element,
      Transform transform)
  {
    if (application.SupportsToposolid() &&
        IsElementToposolid(element))
    {
      return GetMeshesFromToposolid(element, transform);
    }

    if (element is Autodesk.Revit.DB.Architecture.TopographySurface topographySurface)
    {
      return GetMeshesFromTsa(topographySurface, transform);
    }

    return new List<Mesh>();
  }

  bool IsElementToposolid(Element element)
  {
    return element is Autodesk.Revit.DB.Toposolid;
  }

  IList<Mesh> GetMeshesFromToposolid(
      Element element,
      Transform transform)
  {
    // Each top face of the toposolid is triangulated and moved by the transform; references that
    // do not resolve to a Face are skipped.
    return HostObjectUtils.GetTopFaces(element as HostObject)
        .Select(element.GetGeometryObjectFromReference)
        .OfType<Face>()
        .Select(face => face.Triangulate())
        .Select(mesh => mesh.get_Transformed(transform))
        .ToList();
  }

  IList<Mesh> GetMeshesFromTsa(
      Autodesk.Revit.DB.Architecture.TopographySurface topographySurface,
      Transform transform)
  {
    // Only Mesh objects from the default geometry options are used.
    return topographySurface.get_Geometry(new Options())
        .OfType<Mesh>()
        .Select(mesh => mesh.get_Transformed(transform))
        .ToList();
  }

  IList<Solid> GetSolidsFromMeshes(IList<Mesh> meshes)
  {
    return meshes
        .SelectMany(CreateSolid)
        .ToList();
  }

  IEnumerable<Solid> CreateSolid(Mesh mesh)
  {
    // One mesh may yield several solids, which GetSolidsFromMeshes flattens into a single list.
    return meshToSolidCreator.Create(mesh, false);
  }
}
