using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using System.Collections.Generic;

internal interface ILineGrouper
{
  IList<IList<IRevitLine>> GroupLines(Document doc, IList<LineGroupSource> sources, IList<EnvLinePairBuilder> pairBuilders);
}
