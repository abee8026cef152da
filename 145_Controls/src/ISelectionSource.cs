using System.Collections.Generic;
using Autodesk.Revit.UI;

internal interface ISelectionSource
{
    /// <summary>
    /// Reads the selection through the application handle.
    /// </summary>
    IList<SelectedEntity> GetSelection(UIApplication p0);
}
