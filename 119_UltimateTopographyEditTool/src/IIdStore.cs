using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on ElementCache, its implementation.
/// </summary>
internal interface IIdStore
{
    void LoadIds(Document document);
}
