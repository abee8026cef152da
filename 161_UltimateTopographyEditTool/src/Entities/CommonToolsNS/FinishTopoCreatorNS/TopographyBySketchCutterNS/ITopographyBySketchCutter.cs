/*
 * Modify takes a UIApplication, an Architecture TopographySurface, a list of sketch curves and a
 * ReferenceGeometry, and returns an ElementId.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.TopographyBySketchCutterNS
{
    internal interface ITopographyBySketchCutter
    {
        ElementId Modify ( UIApplication uiApplication ,
                           TopographySurface topo , IList<Curve> sketchCurves, ReferenceGeometry referenceGeometry );
    }
}
