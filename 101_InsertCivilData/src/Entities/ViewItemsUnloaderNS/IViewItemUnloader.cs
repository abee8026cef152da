/*
 * Contract that unloads a ViewItem from a Revit Document.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.ViewItemsUnloaderNS
{
    internal interface IViewItemUnloader
    {
        void Unload(Document doc, ViewItem viewItem);
    }
}
