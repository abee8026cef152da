namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using System.Collections.Generic;

internal interface ILineGrouper
{
  IList<IList<IRevitLine>> GroupLines(Document doc, IList<LineGroupSource> sources, IList<EnvLinePairBuilder> pairBuilders);
}
