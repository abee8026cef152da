/*
 * Contract that reassigns the visible elements of a ViewItem using a UIApplication.
 */
using Autodesk.Revit.UI;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.VisibleElementsReassignerNS
{
    internal interface IVisibleElementsReassigner
    {
        void ReassignVisibleElements(UIApplication uiApplication, ViewItem viewItem);
    }
}
