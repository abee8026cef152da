namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using System.Collections.Generic;

internal interface IPointSampler
{
  /// <summary>
  /// index and count give the element's position in the selection, which is used for progress
  /// reporting.
  /// </summary>
  IList<TriangleBorderSet> SamplePoints(Element element, SamplingOptions options, int index, int count);
}
