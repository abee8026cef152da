/*
 * Get takes a TopographySurface and returns a TopographyCoordinateSystem, a type defined in the
 * tool's storages namespace.
 */
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.TopographyBySketchCutterNS.TopographyCoordinateSystemDefinerNS
{
    internal interface ITopographyCoordinateSystemDefiner
    {
        TopographyCoordinateSystem Get ( TopographySurface topo );
    }
}
