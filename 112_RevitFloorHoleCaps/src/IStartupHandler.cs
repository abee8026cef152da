using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Holes.Profiles;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// Defines the invalid-floor warning at start-up and later tries the profiles that failed to
    /// offset as trial floors, keeping those the user does not delete.
    /// </summary>
    internal interface IStartupHandler
    {
        void Initialise();

        (SplitResult, IList<IHoleProfile>) CanCreateFloors(Document doc, IList<IHoleProfile> holes);
    }
}
