using System.Collections.Generic;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ISelectionSource
{
    /// <summary>
    /// Reads the selection through the application handle.
    /// </summary>
    IList<SelectedEntity> GetSelection(UIApplication p0);
}
