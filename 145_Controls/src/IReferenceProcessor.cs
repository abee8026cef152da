using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IReferenceProcessor
{
    /// <summary>
    /// Three overloads: a reference, a document, or nothing.
    /// </summary>
    void ProcessReference(Reference p0);
    void ProcessReference(Document p0);
    void ResetReferences();
}
