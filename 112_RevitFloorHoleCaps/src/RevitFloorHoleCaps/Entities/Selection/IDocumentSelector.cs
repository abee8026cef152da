using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Selection
{
    /// <summary>
    /// The floors of one document that the user has selected or picks.
    /// </summary>
    internal interface IDocumentSelector
    {
        /// <summary>
        /// The reference of the last floor taken from the selection or picked.
        /// </summary>
        Reference GetLastReference();

        /// <summary>
        /// The first selected floor, or null.
        /// </summary>
        Element GetSelectedElements();

        IReadOnlyCollection<Floor> GetSelectedFloors();

        /// <summary>
        /// A floor picked in the model or in a link, or null when the pick is cancelled.
        /// </summary>
        Element SelectFloor();

        IReadOnlyCollection<Floor> SelectFloors();
    }
}
