using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Prepares a document before the tools use it.
/// </summary>
internal interface IDocumentSetup
{
    void Setup();
    /// <summary>
    /// The overload without arguments prepares the current document.
    /// </summary>
    void Setup(Document document);
}
