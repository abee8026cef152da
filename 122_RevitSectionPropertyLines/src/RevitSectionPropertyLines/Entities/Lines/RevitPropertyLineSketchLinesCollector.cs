/*
 * Collects the sketch curves that depend on the document's property line elements. It also checks
 * whether a detail line's linked sketch line, read from projection line storage, still relates to
 * its owner view. That check requires the sketch line not to lie perpendicular to the view
 * direction and its depth range to overlap the view's depth.
 */
using Autodesk.Revit.DB;
using RevitSectionPropertyLines.Entities.Dimensions;
using RevitSectionPropertyLines.Entities.Model;
using RevitSectionPropertyLines.Entities.Storage;
using System.Collections.Generic;
using System.Linq;

namespace RevitSectionPropertyLines.Entities.Lines
{
  public class RevitPropertyLineSketchLinesCollector : IPropertyLineSketchLinesCollector
  {
    private readonly IModelQueryFactory _modelQueryFactory;
    private readonly ISectionPropertyProjectionLineStorage _projectionLineStorage;

    public RevitPropertyLineSketchLinesCollector(
      IModelQueryFactory modelQueryFactory,
      ISectionPropertyProjectionLineStorage projectionLineStorage)
    {
      _modelQueryFactory = modelQueryFactory;
      _projectionLineStorage = projectionLineStorage;
    }

    public IReadOnlyCollection<ModelCurve> FindPropertyLineSketchAllLines(Document doc)
    {
      return FindAllModelLinesByPropertyLineSketch(doc).ToList();
    }

    public bool IsValidSketchProjectionDetailIne(DetailLine line)
    {
      Document doc = line.Document;
      ModelLine propertyLineSketchLine
        = (ModelLine) doc.GetElement(_projectionLineStorage.GetPropertyLineSketchLine(line));

      if (propertyLineSketchLine is null) return false;

      View view = (View) doc.GetElement(line.OwnerViewId);
      return IsParallel(propertyLineSketchLine, view.ViewDirection)
             && IsIntersecting(propertyLineSketchLine, view);
    }

    private IEnumerable<ModelLine> FindAllParallelModelLinesByPropertyLine(Document doc)
    {
      return FindSpecificElements(doc).SelectMany(FindPropertyLineSketchModelLines);
    }

    private IEnumerable<ModelCurve> FindAllModelLinesByPropertyLineSketch(Document doc)
    {
      return FindSpecificElements(doc).SelectMany(FindSketchCurves);
    }

    private IEnumerable<ModelLine> FindPropertyLineSketchModelLines(Element e)
    {
      return e.GetDependentElements(_modelQueryFactory.CreateSketchModelLinesFilter())
              .Select(e.Document.GetElement)
              .OfType<ModelLine>()
              .ToList();
    }

    /// <summary>
    /// Dependent elements of the property line are narrowed by the sketch-lines filter, and OfType
    /// drops any result that isn't a ModelCurve.
    /// </summary>
    public IList<ModelCurve> FindSketchCurves(Element propertyLine)
    {
      return propertyLine
             .GetDependentElements(_modelQueryFactory.CreateSketchModelLinesFilter())
             .Select(propertyLine.Document.GetElement)
             .OfType<ModelCurve>()
             .ToList();
    }

    private IEnumerable<Element> FindSpecificElements(Document doc)
    {
      return new FilteredElementCollector(doc)
        .WherePasses(_modelQueryFactory.CreatePropertyLinesFilter());
    }

    private static bool IsParallel(ModelLine line, XYZ normal)
    {
      // The start tangent is normalized, so the cross product's length is the sine of the angle to
      // the view direction: a perpendicular line gives length 1 and returns false, while a 45°
      // line gives about 0.707 and returns true.
      XYZ lineDirection = line.GeometryCurve.ComputeDerivatives(0,true).BasisX.Normalize();
      return !lineDirection.CrossProduct(normal).IsUnitLength();
    }

    private static bool IsIntersecting(ModelLine line, View view)
    {
      Transform viewTransformInverse = view.CropBox.Transform.Inverse;
      // Both endpoints are moved into view coordinates, where Z is depth along the crop box's
      // BasisZ, and sorting keeps Start ≤ End for the Range.
      List<double> ys = Enumerable.Range(0, 2)
                                  .Select(i => line.GeometryCurve.GetEndPoint(i))
                                  .Select(viewTransformInverse.OfPoint)
                                  .Select(p => p.Z)
                                  .OrderBy(_ => _)
                                  .ToList();

      Range lineRange = new Range(ys[0], ys[1]);
      // The view's depth runs from 0 to the far clip offset; with Range's strict test, a line that
      // only touches either bound is not counted as intersecting.
      Range viewRange = new Range(0, view.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR)
                                         .AsDouble());

      return lineRange.Intersects(viewRange);
    }
  }
}
