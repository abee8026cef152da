/*
 * Rebuilds a topography surface by creating a replacement from its de-duplicated points, carrying
 * dependent elements, override settings and parameters over to it, and deleting the original, all
 * inside one transaction. Rebuild stores the source surface and its document in the _topo and _doc
 * fields, which the private helpers then read. InitVariables must therefore run before
 * MainRebuilding, and an instance handles one rebuild at a time.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.OverrideSettingsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ParametersCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoDependentElementsRecreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SplitTopoRebuilderNS;

internal class SplitTopoRebuilder(
    IParametersCopier parametersCopier,
    ITopoDependentElementsRecreator topoDependentElementsRecreator,
    IOverrideSettingsManager overrideSettingsManager,
    IInterfaceManager interfaceManager,
    IRTreeXYZComparer rTreeXyzComparer
    ) : ISplitTopoRebuilder
{
    private readonly IParametersCopier _parametersCopier = parametersCopier;
    private readonly ITopoDependentElementsRecreator _topoDependentElementsRecreator = topoDependentElementsRecreator;
    private readonly IOverrideSettingsManager _overrideSettingsManager = overrideSettingsManager;
    private readonly IInterfaceManager _interfaceManager = interfaceManager;
    private readonly IRTreeXYZComparer _rTreeXyzComparer = rTreeXyzComparer;
    /// <summary>
    /// Set by InitVariables at the start of each Rebuild call and null until the first call.
    /// </summary>
    private TopographySurface? _topo;
    private Document? _doc;

    public ITopoElement Rebuild(ITopoElement topoElem)
    {
        // Any element whose type is not TopographySurface is returned unchanged, and no
        // transaction is opened for it.
        if (!topoElem.Type.Equals(TopoElemType.TopographySurface)) return topoElem;
        var intTopo = topoElem.Document.GetElement(topoElem.Id) as TopographySurface;
        
        InitVariables(intTopo!);
        
        using var tr = new Transaction(_doc, "topo element reconstruction");
        tr.Start();
        
        var newTopo = MainRebuilding();
        // MainRebuilding has already substituted the new surface's id for the old one in the
        // override settings dictionary before this restore runs.
        ReturnOverrideSettings();
        
        // The new surface is wrapped so the caller gets back an ITopoElement, the same kind of
        // object it passed in.
        var curTopo = new TopographySurfaceElement(_doc, newTopo);
        SetIniTopoSettings(curTopo);
        
        tr.Commit();
        
        return curTopo;
    }

    private void SetIniTopoSettings(TopographySurfaceElement topographySurfaceElement)
    {
        _interfaceManager.SetIniTopoSettings(topographySurfaceElement.Id);
    }
    
    private void ReturnOverrideSettings()
    {
        _overrideSettingsManager.RestoreOverrideSettings();
    }

    private TopographySurface MainRebuilding()
    {
        var oldPoints = _topo!.GetPoints();
        // Duplicate points are removed through the comparer before the new surface is created from
        // the points that remain.
        var distinct = _rTreeXyzComparer.InitialiseAndDistinct(oldPoints, 0.003d, true);
        var clone = TopographySurface.Create(_doc, distinct);

        RecreateDependedElements(clone, _topo);
        _overrideSettingsManager.SubstituteInOverrideSettingsDictionary(_topo.Id, clone.Id);
        _parametersCopier.Copy(clone, _topo);
        // The old surface is deleted last because every call above is passed the old surface or
        // its id.
        _doc!.Delete(_topo.Id);

        return clone;
    }

    private void RecreateDependedElements(TopographySurface clonedTopo, TopographySurface topo)
    {
        _topoDependentElementsRecreator.Recreate(clonedTopo, topo);
    }

    private void InitVariables(TopographySurface topo)
    {
        _topo = topo;
        _doc = topo.Document;
    }
}
