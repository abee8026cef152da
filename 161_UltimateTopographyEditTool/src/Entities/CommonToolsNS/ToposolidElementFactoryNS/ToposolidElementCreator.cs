/*
 * Creates ToposolidElement wrappers around a Toposolid and passes in two feature flags read from
 * the version checker. One overload asks the checker for both the delete and the multi-point
 * flags. The other overload takes the delete flag from the caller and asks the checker only for
 * the multi-point flag.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VersionCheckerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
/// <summary>
/// Класс для создания ToposolidElement.
/// </summary>
internal class ToposolidElementCreator :IToposolidElementCreator
{
    /// <summary>
    /// The only source of the feature flags when they are not supplied by the caller.
    /// </summary>
    private readonly IVersionChecker _versionChecker;
    public ToposolidElementCreator(IVersionChecker versionChecker)
    {
        _versionChecker = versionChecker;
    }
    /// <summary>
    /// Both flags are read fresh from the checker on each call.
    /// </summary>
    public ITopoElement Create(Document doc, Toposolid toposolid, bool isPreview)
    {
        // Проверяем необходимые версии
        var isDeleteThrowAvailable = _versionChecker.IsDeleteThrowAPIAvailable();
        var isMultiPointAdditionAvailable = _versionChecker.IsPluralAddingPointsAvailable();

        return new ToposolidElement(doc, toposolid, isPreview, isDeleteThrowAvailable, isMultiPointAdditionAvailable);
    }
    /// <summary>
    /// The caller's isDeleteAvailable is used in place of the checker's delete flag, so the checker
    /// answer for delete is ignored here.
    /// </summary>
    public ITopoElement Create(Document doc, Toposolid toposolid, bool isPreview, bool isDeleteAvailable)
    {
        var isMultiPointAdditionAvailable = _versionChecker.IsPluralAddingPointsAvailable();
        return new ToposolidElement(doc, toposolid, isPreview, isDeleteAvailable, isMultiPointAdditionAvailable);
    }
}
