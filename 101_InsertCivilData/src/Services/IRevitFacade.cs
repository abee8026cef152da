/*
 * Contract with start-up and shut-down hooks that take a UIControlledApplication, and an
 * InsertCivilData call that takes a UIApplication.
 */
using Autodesk.Revit.UI;

namespace InsertCivilData.Services
{
    internal interface IRevitFacade
    {
        void InsertCivilData(UIApplication uiApplication);
        void OnStartUp(UIControlledApplication uiControlledApplication);
        void OnShutDown(UIControlledApplication uiControlledApplication);
    }
}
