/*
 * Turns Revit Toposolid elements, or bare point lists, into triangulated ITopoElement objects. For
 * a preview, an invalid id yields an empty triangulation, while an existing toposolid is rebuilt
 * from points the extractor reads for its stored coordinate-system entry or, with no entry, from
 * its current points plus top-edge and border-alignment points merged within a tolerance. Building
 * from points first asks the reference creator for a toposolid, wraps it through the element
 * creator, then pushes any input points the result lacks. Convex-hull loop and point-file helpers
 * support these paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.TriangulationTopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ToposolidNewPointsWillBeAddedMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.ToposolidPointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSolidsAlignerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS.ToposolidElementFactoryNS;

internal class ToposolidElementFactory : IToposolidElementFactory
{
     /// <summary>
     /// Collaborators injected through the constructor; the current state, convex hull creator and
     /// points comparer are instead resolved from IoCContainer at the moment they are needed.
     /// </summary>
     private readonly IReferenceToposolidCreator _referenceToposolidCreator;
     private readonly IToposolidCoordinateSystemStorage _toposolidCoordinateSystemStorage;
     private readonly IToposolidPointsExtractor _toposolidPointsExtractor;
     private readonly ITopoSolidsAligner _topoSolidsAligner;
     private readonly IRTreeXYZComparer _rTreeXyzComparer;
     private readonly IToposolidNewPointsWillBeAddedMessage _toposolidNewPointsWillBeAddedMessage;
     private readonly IToposolidElementCreator _toposolidElementCreator;

     public ToposolidElementFactory(
          IReferenceToposolidCreator referenceToposolidCreator,
          IToposolidCoordinateSystemStorage toposolidCoordinateSystemStorage,
          IToposolidPointsExtractor toposolidPointsExtractor,
          ITopoSolidsAligner topoSolidsAligner,
          IRTreeXYZComparer rTreeXyzComparer,
          IToposolidNewPointsWillBeAddedMessage toposolidNewPointsWillBeAddedMessage,
          IToposolidElementCreator toposolidElementCreator)
     {
          _referenceToposolidCreator = referenceToposolidCreator;
          _toposolidCoordinateSystemStorage = toposolidCoordinateSystemStorage;
          _toposolidPointsExtractor = toposolidPointsExtractor;
          _topoSolidsAligner = topoSolidsAligner;
          _rTreeXyzComparer = rTreeXyzComparer;
          _toposolidNewPointsWillBeAddedMessage = toposolidNewPointsWillBeAddedMessage;
          _toposolidElementCreator = toposolidElementCreator;
     }

     /// <summary>
     /// Preview entry point; the whole decision about which source of points to use lives in the
     /// private chain below.
     /// </summary>
     public ITopoElement CreatePreviewTopoElement(Document doc, ElementId elemId)
          => 
               CreatePreviewFromPointsWithoutCreases(doc, elemId);

     /// <summary>
     /// Three outcomes: an invalid id gives an empty, non-updating triangulation; an element that
     /// is a Toposolid is rebuilt from its reference surface; any other element, or no element at
     /// all, gives null.
     /// </summary>
     private ITopoElement CreatePreviewFromPointsWithoutCreases(Document doc, ElementId elemId) 
          => elemId.Equals(ElementId.InvalidElementId)
          ? new TriangulationTopoElement(
               uiDoc: new UIDocument(doc),
               points: new List<XYZ>(),
               forVisualisation: false,
               updatePoints: false,
               topoType: TopoElemType.Undefined)
          : doc.GetElement(elemId) is Toposolid toposolid
          ? GetReferenceSurfaceToposolid(toposolid)
          : null;

     private ITopoElement GetReferenceSurfaceToposolid(Toposolid toposolid)
     {
          if (toposolid == null) return null;

          // The storage entry decides the source of points: with no entry the surface is derived
          // from the toposolid's current geometry, with one it comes from the saved-points
          // extractor.
          if (_toposolidCoordinateSystemStorage.Get(toposolid) == null)
               return CreateReferenceSurfaceToposolidFromCurrentToposolid(toposolid);

          return CreateReferenceSurfaceToposolidFromSavedPoints(toposolid);
     }

     /// <summary>
     /// Points are used exactly as the extractor returns them, with no edge or border points merged
     /// in, unlike the path built from current geometry.
     /// </summary>
     private ITopoElement CreateReferenceSurfaceToposolidFromSavedPoints(Toposolid toposolid)
     {
          var points = _toposolidPointsExtractor.GetReferenceSurfacePointsForCreateFromSavedPoints(toposolid);
          return new TriangulationTopoElement(new UIDocument(toposolid.Document),
               points,
               forVisualisation: false,
               updatePoints: false,
               topoType: TopoElemType.Undefined);
     }

     private ITopoElement CreateReferenceSurfaceToposolidFromCurrentToposolid(Toposolid toposolid)
     {
          // Only in ExternalCommand start mode is the user shown the new-points message first; if
          // Post returns false the method returns null before any point is extracted, so the
          // preview is abandoned.
          var currentStartMode = IoCContainer.ResolveMain<ICurrentState>().StartMode;
          if (currentStartMode.Equals(StartMode.ExternalCommand))
               if (!PostMessage()) return null;

          var points = _toposolidPointsExtractor.GetCurrentElemPoints(toposolid);
          // Tessellated points of qualifying top-face edges are merged into the element's own
          // points through the R-tree comparer, so edge vertices take part in the triangulation.
          var topEdgesPoints = GetTopEdgesPoints(toposolid);
          var pointsWithTopEdges = AddPointsWithTolerance(points, topEdgesPoints);
          var uiDoc = new UIDocument(toposolid.Document);
          var currentElemTriangulationTopoElement = new TriangulationTopoElement(points: pointsWithTopEdges,
               uiDoc: uiDoc,
               forVisualisation: false,
               updatePoints: false,
               topoType: TopoElemType.Undefined);

          // The aligner receives both the toposolid and the triangulation built so far and returns
          // points found where edges intersect; these decide which of the two results below is
          // returned.
          var pointsFromBorders = _topoSolidsAligner.AlignByEdgeIntersectionPoints(toposolid, currentElemTriangulationTopoElement);

          // When border points exist, a fresh triangulation is built from the merged set and the
          // first one is discarded without the visualisation flag being set.
          if (pointsFromBorders.Any())
          {
               var points1 = AddPointsWithTolerance(pointsWithTopEdges, pointsFromBorders);
               var triangulationTopoElement = new TriangulationTopoElement(uiDoc: uiDoc,
                    points: points1,
                    forVisualisation: false,
                    updatePoints: false,
                    topoType: TopoElemType.Undefined);
               return triangulationTopoElement;
          }

          // Only the fallback result is marked for visualisation and stops updating points in
          // general; the border-point result keeps its constructor settings.
          currentElemTriangulationTopoElement.SetIsForVisualisation();

          currentElemTriangulationTopoElement.UpdatePointsInGeneral = false;
          return currentElemTriangulationTopoElement;
     }

     /// <summary>
     /// Gathers the edge loops of all top faces, groups the Edge objects by equality and keeps only
     /// those occurring exactly twice, then tessellates each kept edge's curve; tessellation
     /// includes curve endpoints, so shared vertices can appear more than once before merging.
     /// </summary>
     private IList<XYZ> GetTopEdgesPoints(Toposolid toposolid)
          => HostObjectUtils.GetTopFaces(toposolid)
               .Select(toposolid.GetGeometryObjectFromReference)
               .OfType<Face>()
               .SelectMany(s => s.EdgeLoops.Cast<EdgeArray>())
               .SelectMany(s => s.Cast<Edge>())
               .GroupBy(x => x)
               .Where(x => x.Count() == 2)
               .Select(s => s.Key.AsCurve())
               .SelectMany(s => s.Tessellate())
               .ToList();

     /// <summary>
     /// Every call in this class relies on the default tolerance; the comparer decides which new
     /// points lie close enough to existing ones.
     /// </summary>
     private IList<XYZ> AddPointsWithTolerance(
          IList<XYZ> points,
          IList<XYZ> newPoints,
          double tolerance = 0.0032808398950131233)
          => _rTreeXyzComparer.AddPointsWithTolerance(points, newPoints, tolerance);

     private bool PostMessage()
          => _toposolidNewPointsWillBeAddedMessage.Post();

     private IList<XYZ> GetPointsFromBorders(Toposolid initialToposolid, Toposolid forEditing)
          => _topoSolidsAligner.AlignBorderPoints(initialToposolid, forEditing);

     private Toposolid CreateFromPointsOrFromPointsAndBorder(Document document, IList<XYZ> points)
          => CreateFromPointsAndConvexHullBorder(document, points);

     /// <summary>
     /// The convex hull of the input points becomes the outer boundary: each hull point is dropped
     /// to the document's minimum topography elevation, so the loop is flat at the lowest level
     /// while the original points still shape the surface.
     /// </summary>
     private Toposolid CreateFromPointsAndConvexHullBorder(Document document, IList<XYZ> points)
     {
          var convexHull = IoCContainer
               .ResolveMain<IConvexHullCreator>()
               .Get(document, points);
          var convexHullNew = convexHull
               .Select(s => s.SetElevation(document.GetMinElevInTopography()))
               .ToList();
          var createFromPointsAndBorders = CreateLoopFromPoints(convexHullNew);
          return _referenceToposolidCreator.CreateFromLoopsAndPoints(document,
               new List<CurveLoop>
               {
                    createFromPointsAndBorders
               },
               points);
     }

     ///
     ///     Create loop from points
     ///     points - in
     /// <returns>
     ///     Loop from points
     /// </returns>
     private CurveLoop CreateLoopFromPoints(List<XYZ> points)
     {
          Line line = null;
          var curveList = new List<Curve>();
          for (var i = 0; i < points.Count; i = i + 2)
          {
               var step = (i == points.Count - 2) ? 0 : i + 2;
               var thisPoint = points[i];
               var nextPoint = points[step];
               line = Line.CreateBound(thisPoint, nextPoint);
               curveList.Add(line);
          }

          return CurveLoop.Create(curveList);
     }


     private Toposolid CreateFromPoints(Document document, IList<XYZ> points)
          => _referenceToposolidCreator
               .CreateFromPoints(document, points);

     /// <summary>
     /// Replaces AllPoints.txt in the environment path with one line per point, X, Y and Z
     /// formatted to three decimals in invariant culture and separated by semicolons, appending
     /// line by line.
     /// </summary>
     private void SavePoints(IList<XYZ> points)
     {
          string directory = Constants.ENVIRONMENT_PATH;
          string path = Path.Combine(directory, "AllPoints.txt");
          if (File.Exists(path)) File.Delete(path);
          File.Create(path).Dispose();
          foreach (var elem in points)
          {
               var text =
                    $"{elem.X.ToString("F3", System.Globalization.CultureInfo.InvariantCulture)}; {elem.Y.ToString("F3", System.Globalization.CultureInfo.InvariantCulture)}; {elem.Z.ToString("F3", System.Globalization.CultureInfo.InvariantCulture)} {System.Environment.NewLine}";
               File.AppendAllText(path, text);
          }
     }

     /// <summary>
     /// Builds a toposolid from the points with no boundary loops, wraps it as a non-preview
     /// element, then adds back input points the wrapped element does not already contain.
     /// </summary>
     public ITopoElement CreateTopoElement(Document doc, IList<XYZ> points)
     {
          var topoSolidFromPoints = CreateTopoSolidFromPoints(doc, points);
          var currentElemTriangulationTopoElement = CreateTopoElement(
               doc: doc,
               elementId: (topoSolidFromPoints != null
                    ? topoSolidFromPoints.Id
                    : null) ?? ElementId.InvalidElementId);
          AddMissedPoints(currentElemTriangulationTopoElement, points);
          return currentElemTriangulationTopoElement;
     }

     /// <summary>
     /// The comparer returns points from the requested list that are absent from the element's
     /// current points; the element itself decides which of them can be added inside its main area.
     /// </summary>
     private void AddMissedPoints(ITopoElement topoElement, IList<XYZ> points)
     {
          var pointsMain = topoElement.GetPoints();
          var missed = IoCContainer
               .ResolveMain<IPointsComparer>()
               .GetMissed(points, pointsMain);
          topoElement.TryToAddPointsInsideMain(missed);
     }

     private Toposolid CreateTopoSolidFromPoints(Document doc, IList<XYZ> points)
          => _referenceToposolidCreator.SmartCreate(doc, points, new List<CurveLoop>());

     /// <summary>
     /// Public overload for an existing element id; always requests a non-preview element from the
     /// creator.
     /// </summary>
     public ITopoElement CreateTopoElement(
          Document doc,
          ElementId elementId)
     {
          var toposolid = GetToposolid(doc, elementId);
          var currentElemTriangulationTopoElement = _toposolidElementCreator
               .Create(doc, toposolid, isPreview: false);
          return currentElemTriangulationTopoElement;
     }

     /// <summary>
     /// Returns null both for InvalidElementId and for any element that is not a Toposolid, so
     /// callers cannot tell these two cases apart.
     /// </summary>
     private Toposolid GetToposolid(Document doc, ElementId elementId)
          => elementId.Equals(ElementId.InvalidElementId)
          ? null
          : doc.GetElement(elementId) as Toposolid;
}
