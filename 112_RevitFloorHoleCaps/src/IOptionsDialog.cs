using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitFloorHoleCaps.Entities;
using RevitFloorHoleCaps.Entities.ExtensibleStorage.SettingsStorage;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// The cap options dialog: built for a floor, shown, then read.
    /// </summary>
    internal interface IOptionsDialog
    {
        void Create(Document doc, IFloor ifloor, FloorHoleCapsSettings settings);

        bool? ShowDialog(UIApplication uiapp);

        FloorHoleCapsSettings GetSettings();
    }
}
