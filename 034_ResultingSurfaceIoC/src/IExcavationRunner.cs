namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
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
