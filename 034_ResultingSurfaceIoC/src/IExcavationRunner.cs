using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;

internal interface IExcavationRunner
{
  /// <summary>
  /// The offset is applied to the triangle sets before the topography elements are created and
  /// returned.
  /// </summary>
  IList<Element> RunExcavation(UIApplication uiApp, IList<IList<ITriangle>> triangleSets, double offset, TypeLevelResult typeLevel, ExcavationOptions options);
  TypeLevelResult GetContext(UIApplication uiApp);
}
