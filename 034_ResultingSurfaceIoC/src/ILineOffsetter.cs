using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using System.Collections.Generic;

internal interface ILineOffsetter
{
  IList<IRevitLine> OffsetLines(Document doc, IList<IRevitLine> lines, double offset);
}
