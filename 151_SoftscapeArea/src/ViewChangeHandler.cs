namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.UI;

/// <summary>
/// The sketch's work plane in each view it is drawn in, and the view switches that end a pick
/// (SketchPlaneCoordinator).
/// </summary>
internal interface ViewChangeHandler
{
    void Initialize(UIApplication uiApplication);

    void SetActive(bool onEveryActivate);

    void ResetFactories();

    void AttachViewEvents(UIApplication uiApplication);

    void DetachViewEvents(UIApplication uiApplication);
}
