/*
 * Reads the saved ImageCreatorState from extensible storage on the document's project information
 * element, using the shared names, without opening a transaction.
 */
using Autodesk.Revit.DB;
using PluginLib.Utils;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.State
{
    public class StateLoader : AbstractStateWorker
    {
        public StateLoader() : base(null)
        {
        }

        public ImageCreatorState LoadState(Document doc)
        {
            var result = ExtensibleStorageHelper.LoadFromStorage<ImageCreatorState>(
                doc,
                StorageName,
                FieldName,
                doc.ProjectInformation);
            return result;
        }
    }
}
