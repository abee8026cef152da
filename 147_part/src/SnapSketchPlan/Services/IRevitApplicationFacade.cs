using Autodesk.Revit.UI;

namespace SnapSketchPlan.Services
{
    /// <summary>
    /// The snap tool as the host reaches it: started and finished with the application, and run on
    /// the active document.
    /// </summary>
    internal interface IRevitApplicationFacade
    {
        void SnapSketchPlan(UIApplication uiApp);

        void Start(UIControlledApplication uiControlledApplication);

        void Finish();
    }
}
