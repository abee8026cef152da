/*
 * Sketch plane contract: Set takes a View, while Reset and RestoreViewsSketchPlanes take no
 * arguments.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SketchPlaneCreatorNS
{
    internal interface ISketchPlaneCreator
    {
        void Set(View view);
        void Reset();
        void RestoreViewsSketchPlanes();
    }
}
