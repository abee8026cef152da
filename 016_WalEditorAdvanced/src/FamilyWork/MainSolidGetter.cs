using Autodesk.Revit.DB;
using System.Linq;
using WalEditorAdvanced.StorageWork;
using WallCastCreator.Common;
using WalEditorAdvancedCore;

namespace WalEditorAdvanced.FamilyWork
{
    /// <summary>
    /// The wall's main cutting instance of one side.
    /// </summary>
    internal static class MainSolidGetter
    {
        /// <summary>
        /// The first of the instance ids the wall's storage holds under the side's field ('@' between
        /// them); null when the field is empty, holds the placeholder, or the instance is gone.
        /// </summary>
        internal static FamilyInstance Get(Wall wall, ISolidLocation solid)
        {
            var id = new ElementStorage(wall).VRead(solid.InstanceId).ToListOfString('@')
                .Select(s => s.Trim()).FirstOrDefault(s => s != string.Empty && s != Needs.None && s != "Отсутствует");
            return id == null ? null : wall.Document.GetElement(id.StringToElementId()) as FamilyInstance;
        }
    }
}
