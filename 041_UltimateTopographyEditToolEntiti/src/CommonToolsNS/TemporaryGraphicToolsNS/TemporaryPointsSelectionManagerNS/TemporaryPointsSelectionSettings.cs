/*
 * Groups a hook-activation flag with a predicate that filters temporary topo points for selection.
 */
using System;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;

internal class TemporaryPointsSelectionSettings
{
    public bool ActivateHooks { get; set; }

    /// <summary>
    /// The default accepts every point, so nothing is filtered unless a caller replaces it.
    /// </summary>
    public Func<TemporaryGraphicTopoPoint, bool> TopoFilter { get; set; } = _ => true;
}
