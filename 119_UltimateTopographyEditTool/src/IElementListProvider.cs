using Autodesk.Revit.DB;
using System.Collections.Generic;

/// <summary>
/// Call Initialize with the document before GetItems.
/// </summary>
internal interface IElementListProvider
{
    void Initialize(Document doc);
    IList<ElevationReference> GetItems();
}
