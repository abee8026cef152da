using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitFloorHoleCaps.Entities;
using RevitFloorHoleCaps.Entities.ExtensibleStorage.SettingsStorage;
using RevitFloorHoleCaps.Entities.Holes.Profiles;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// Lets the user choose the openings of a floor to cap.
    /// </summary>
    internal interface IFloorHoleProfileSelector
    {
        /// <summary>
        /// The opening around a picked point, or null when the pick is cancelled.
        /// </summary>
        IHoleProfile Select(UIDocument uidoc, IFloor floor);

        /// <summary>
        /// The picked openings and the settings confirmed in the dialog.
        /// </summary>
        (List<IHoleProfile>, FloorHoleCapsSettings) Select(UIDocument uidoc, IFloor floor, ElementId floorCenter);
    }
}
