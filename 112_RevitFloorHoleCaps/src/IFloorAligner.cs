using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// Moves the shape points of caps onto the surfaces behind the references.
    /// </summary>
    internal interface IFloorAligner
    {
        void AlignCaps(UIApplication uiapp, IList<HostObject> floorList, List<Reference> references, double offset, bool includeInterPoints);
    }
}
