using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;

/// <summary>
/// Selects the given references in the Revit user interface.
/// </summary>
internal interface IReferenceSelector
{
    /// <summary>
    /// The list holds the references to select.
    /// </summary>
    void SelectReferences(UIApplication uiApplication, IList<Reference> references);
}
