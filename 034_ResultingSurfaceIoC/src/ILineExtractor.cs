namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using System.Collections.Generic;

internal interface ILineExtractor
{
  IList<IRevitLine> ExtractLines(Document doc, IList<TriangleBorderSet> borderSets, ExcavationOptions options);
}
