/*
 * Writes the ImageCreatorState given at construction to extensible storage on the project
 * information element, using the same storage name and field name that StateLoader reads, plus the
 * schema GUID.
 */
using Autodesk.Revit.DB;
using PluginLib.Extensions;
using PluginLib.Transact;
using PluginLib.Utils;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.State
{
    public class StateSaver : AbstractStateWorker
    {
        public StateSaver(ImageCreatorState state) : base(state)
        {
        }

        public void SaveState(Document doc)
        {
            // Writing extensible storage changes the document, so it must happen inside a
            // transaction, which is committed here.
            using (doc.StartTransaction("FamilyThumbnail set active category", TrAction.Commit))
            {
                ExtensibleStorageHelper.SaveToStorage(
                    doc,
                    StorageName,
                    FieldName,
                    State,
                    doc.ProjectInformation,
                    StorageGuid);
            }
        }
    }
}
