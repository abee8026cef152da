/*
 * Deletes from a document whatever a list-box view item stands for.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.ListBoxItemDeleterNS
{
    internal interface IListBoxItemDeleter
    {
        void Delete(Document doc, ViewItem listBoxItem);
    }
}
