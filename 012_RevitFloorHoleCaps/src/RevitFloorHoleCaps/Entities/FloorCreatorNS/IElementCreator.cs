/*
 * Contract building one HostObject in a Document from curve loops, using the given cap creation
 * options.
 */
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Holes;
using System.Collections.Generic;

namespace RevitFloorHoleCaps.Entities.FloorCreatorNS
{
    public interface IElementCreator
    {
        HostObject Create(Document doc, IList<CurveLoop> curveLoops, FloorHoleCapsCreationOptions options);
    }
}
