/*
 * Declares showing a view for a UIApplication and restarting it.
 */
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS
{
    internal interface IExternalCivilDataView
    {
        void Show(UIApplication uiApplication);
        void Restart();
    }
}
