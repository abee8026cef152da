using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using System.Collections.Generic;

internal interface ILineExtractor
{
  IList<IRevitLine> ExtractLines(Document doc, IList<TriangleBorderSet> borderSets, ExcavationOptions options);
}
