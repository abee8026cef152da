using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// Checks whether picked references can be used by the current tool.
/// </summary>
internal interface IReferenceValidator
{
    void Validate(UIApplication uiApplication);
    /// <summary>
    /// Returns false for a reference the tool must not accept.
    /// </summary>
    bool Validate(Reference reference);
}
