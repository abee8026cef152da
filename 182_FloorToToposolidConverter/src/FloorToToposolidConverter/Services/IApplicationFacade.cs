using Autodesk.Revit.UI;

namespace FloorToToposolidConverter.Services
{
    /// <summary>
    /// What the application and the main command hand to the tool.
    /// </summary>
    internal interface IApplicationFacade
    {
        void Start(UIApplication uiApplication);

        void OnStartUp(UIControlledApplication application);
    }
}
