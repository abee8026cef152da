/*
 * Contract that is shown with a UIApplication and restarted with no arguments.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS
{
    internal interface IExternalCivilDataView
    {
        void Show(UIApplication uiApplication);
        
        void Restart();
    }
}
