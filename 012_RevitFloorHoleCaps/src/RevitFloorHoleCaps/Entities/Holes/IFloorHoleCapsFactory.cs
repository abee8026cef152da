/*
 * Contract for producing floor hole caps, each reported as a FloorHoleCapCreationResult. One
 * CreateCaps overload takes only the floor and options. CreateCap takes a single hole profile. A
 * third overload takes a UIApplication, an explicit set of profiles and a Reference, and returns
 * one result per created cap in a read-only collection.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitFloorHoleCaps.Entities.Holes.Profiles;

namespace RevitFloorHoleCaps.Entities.Holes
{
    public interface IFloorHoleCapsFactory
    {
        IReadOnlyCollection<FloorHoleCapCreationResult> CreateCaps(Document document, 
            IFloor floor, FloorHoleCapsCreationOptions options);
        
        FloorHoleCapCreationResult CreateCap(Document document, 
            IFloor floor, IHoleProfile profile, FloorHoleCapsCreationOptions options);
        
        IReadOnlyCollection<FloorHoleCapCreationResult> CreateCaps(UIApplication uiapp, Document document,
            IFloor floor, IReadOnlyCollection<IHoleProfile> profiles, FloorHoleCapsCreationOptions options,
            Reference reference);
    }
    
}
