/*
 * Declares the entry points: inserting civil data for a UIApplication, plus startup and shutdown
 * handlers for a UIControlledApplication.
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
