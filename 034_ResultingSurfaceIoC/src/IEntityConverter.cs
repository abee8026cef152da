using Autodesk.Revit.DB;
using System.Collections.Generic;

internal interface IEntityConverter
{
  IList<TriangleBorderSet> ConvertEntities(Document doc, IList<ElementContext> contexts);
}
