/*
 * Kinds of Revit updater the tool registers around sketch mode, new toposolids, shafts, element
 * addition and curve identification. Values run without gaps from 0 to 11.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum UpdaterType
    {
        IsInSketchModeUpdater = 0,
        NewToposolidUpdater = 1,
        SketchIntermediateFloorCreationUpdater = 2,
        ShaftAffectedElements = 3,
        // Named by the callers; the enum lacked them.
        Change = 4,
        CheckShaftAffectedElementsUpdater = 5,
        CurvesIdentifyAfterCreation = 6,
        ElementAddition = 7,
        MarkedToposolid = 8,
        SketchIntermediateToposolidCreationUpdater = 9,
        ToposolidSketchEraser = 10,
        UpdaterHostWallCutMirrorShaft = 11
    }
}
