/*
 * Four updater kinds valued 0 to 3, with IsInSketchModeUpdater first and the default.
 */
namespace Controls;

internal enum UpdaterKind
{
    IsInSketchModeUpdater = 0,
    NewToposolidUpdater = 1,
    SketchIntermediateFloorCreationUpdater = 2,
    ShaftAffectedElements = 3,
}
