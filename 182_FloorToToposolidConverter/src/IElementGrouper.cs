using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IElementGrouper
{
    IList<FloorData> ExtractSlabData(IList<Element> elements);
}
