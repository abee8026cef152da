/*
 * Finds the vertical Z span that projected lines should cover in a view. Grids visible in the view
 * are used first, then any grids in the document, and when there are no grids at all the crop
 * box's height is used. The grid filter comes from the injected query factory.
 */
using Autodesk.Revit.DB;
using RevitSectionPropertyLines.Entities.Model;
using System.Collections.Generic;
using System.Linq;

namespace RevitSectionPropertyLines.Entities.Dimensions
{
  public class RevitPropertyLineVerticalDimensionsFactory : IPropertyLineVerticalDimensionsFactory
  {
    private readonly IModelQueryFactory modelQueryFactory;

    public RevitPropertyLineVerticalDimensionsFactory(
      IModelQueryFactory modelQueryFactory)
    {
      this.modelQueryFactory = modelQueryFactory;
    }

    public Range FindDimensions(View view)
    {
      IReadOnlyCollection<Grid> grids = FindGrids(view);
      if (grids.Count > 0)
      {
        List<Outline> outlines = grids.Select(g => g.GetExtents()).ToList();
        // The span runs from the lowest grid bottom to the highest grid top, so grids covering Z
        // 0–30 and −5–20 give −5 to 30.
        return new Range(outlines.Min(o => o.MinimumPoint.Z), outlines.Max(o => o.MaximumPoint.Z));
      }

      BoundingBoxXYZ cropBox = view.CropBox;
      // Crop box corners are in view coordinates, so they are moved to model space first, and
      // taking min and max of Z keeps Start ≤ End whatever the box's orientation.
      XYZ min = cropBox.Transform.OfPoint(cropBox.Min);
      XYZ max = cropBox.Transform.OfPoint(cropBox.Max);
      return new Range(System.Math.Min(min.Z, max.Z), System.Math.Max(min.Z, max.Z));
    }

    private IReadOnlyCollection<Grid> FindGrids(View view)
    {
      // A collector built with the view id returns only elements visible in that view.
      IReadOnlyCollection<Grid> grids = FindGrids(new FilteredElementCollector(view.Document
        , view.Id));

      if (grids.Count > 0) return grids;

      return FindGrids(new FilteredElementCollector(view.Document));
    }

    private IReadOnlyCollection<Grid> FindGrids(FilteredElementCollector collector)
    {
      return collector.WherePasses(modelQueryFactory.CreateGridsFilter())
                      .Cast<Grid>()
                      .ToList();
    }
  }
}
