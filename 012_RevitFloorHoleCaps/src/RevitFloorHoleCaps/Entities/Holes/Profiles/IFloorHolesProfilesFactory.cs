/*
 * Contract listing the hole profiles found in a floor, returned as a read-only collection.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Holes.Profiles
{
    public interface IFloorHolesProfilesFactory
    {
        IReadOnlyCollection<IHoleProfile> FindHoleProfiles(IFloor floor);
    }
    
}
