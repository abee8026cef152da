/*
 * Single Start entry point that takes the UIApplication and returns no value.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeSelectionProviderNS
{
    internal interface ISurfaceFromEdgeSelectionProvider
    {
        void Start(UIApplication uiapp);
    }
}
