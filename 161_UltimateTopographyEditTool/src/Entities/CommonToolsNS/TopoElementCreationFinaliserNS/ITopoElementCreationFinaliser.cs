/*
 * Both members take the UIApplication and a ReferenceGeometry list. Finalise returns nothing,
 * while CheckReferenceGeometriesForExtrapolation returns a bool for the same inputs.
 */
using Autodesk.Revit.UI;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementCreationFinaliserNS
{
    internal interface ITopoElementCreationFinaliser
    {
        void Finalise(UIApplication uiApp, IList<ReferenceGeometry> referenceGeometries);

        bool CheckReferenceGeometriesForExtrapolation(UIApplication uiApp, IList<ReferenceGeometry> referenceGeometries);
    }
}
