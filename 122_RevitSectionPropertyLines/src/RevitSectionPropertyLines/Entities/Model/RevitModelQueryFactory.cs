/*
 * Builds the element filters the collectors use: grids, property lines, sketch-category curve
 * elements, and line-category curve elements that carry a given extensible storage schema.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;

namespace RevitSectionPropertyLines.Entities.Model
{
  public class RevitModelQueryFactory : IModelQueryFactory
  {
    public ElementFilter CreateGridsFilter()
    {
      return new ElementClassFilter(typeof(Grid));
    }

    public ElementFilter CreatePropertyLinesFilter()
    {
      return new ElementClassFilter(typeof(PropertyLine));
    }

    public ElementFilter CreateSketchModelLinesFilter()
    {
      // Both conditions must hold, so ordinary model lines outside the sketch-lines category are
      // excluded.
      return new LogicalAndFilter(new ElementClassFilter(typeof(CurveElement)),
          new ElementCategoryFilter(BuiltInCategory.OST_SketchLines));
    }

    public ElementFilter CreatePropertyLineSketchProjectionLinesFilter()
    {
      return new LogicalAndFilter(new ElementFilter[]
      {
        new ElementClassFilter(typeof(CurveElement)),
        new ElementCategoryFilter(BuiltInCategory.OST_Lines),
        new ExtensibleStorageFilter(new Guid(ResourceStrings.GetLocalizedText()))
      });
    }
  }
}
