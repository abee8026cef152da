using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Call Initialize with the document before GetItems.
/// </summary>
internal interface IElementListProvider
{
    void Initialize(Document doc);
    IList<ElevationReference> GetItems();
}
