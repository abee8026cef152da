using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Processes elements, either all of them or one by index.
/// </summary>
internal interface IElementProcessor
{
    /// <summary>
    /// Returns the id of the element produced for the given index.
    /// </summary>
    ElementId Process(int index);
    void Process(UIApplication uiApplication);
    void Process();
}
