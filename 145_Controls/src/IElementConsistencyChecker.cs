using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Initialize runs before ValidateElements.
/// </summary>
internal interface IElementConsistencyChecker
{
    void Initialize();

    bool ValidateElements(Document doc, IList<ElementId> ids);
}
