using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Holes.Profiles;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// Groups curve loops into hole profiles (outline first, openings after it).
    /// </summary>
    internal interface ProfileBuilderBase
    {
        IList<IHoleProfile> CreateProfiles(Document doc, IList<CurveLoop> loops);
    }
}
