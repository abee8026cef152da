/*
 * Declares two operations that each take the UIApplication and return a TopographySurface.
 * MakeNotEditable takes an existing surface plus sketch curves, and ThrowSiteSubregion takes a
 * ReferenceGeometry.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.NotEditableTopographyCreatorNS
{
    internal interface INotEditableTopographyCreator
    {
        TopographySurface MakeNotEditable
            (UIApplication uiApplication, TopographySurface topographySurface, IList<Curve> sketchCurves);

        TopographySurface ThrowSiteSubregion(UIApplication uiApplication, ReferenceGeometry referenceGeometry);
    }
}
