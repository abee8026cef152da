/*
 * Reads and writes stored coordinate systems for topography elements, using the same version and
 * type dispatch as the creator. Get reads a Toposolid's system from the toposolid storage and a
 * TopographySurface's system from the topography storage, and it drops a surface system that is
 * not valid. Save writes only when the coordinate system's concrete type matches the element kind.
 * A SketchCoordinationSystem saves itself to its own elements, and a TopographyCoordinateSystem is
 * written through the topography storage. Any other pairing is ignored without error.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.CommonTools.FinishTopoCreator.TopographyBySketchCutter.TopographyCoordinateSystemDefiner;
using UltimateTopographyEditTool.Entities.CommonTools.TopoElemCoordinateSystemCreator;
using UltimateTopographyEditTool.Entities.Storages.CoordinateSystemStorage;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonTools.TopoElemCoordinateSystemExtractor;

internal class TopoElemCoordinateSystemExtractor : ITopoElemCoordinateSystemExtractor
{
    /// <summary>
    /// Used only for reading; toposolid saves go through the coordinate system object itself.
    /// </summary>
    private readonly IToposolidCoordinateSystemStorage           _toposolidCoordinateSystemStorage;
    /// <summary>
    /// Used both to read and to write TopographySurface coordinate systems.
    /// </summary>
    private readonly Storages.TopographyCoordinateSystemStorage.ITopographyCoordinateSystemStorage _topographyCoordinateSystemStorage;


    //---------------------------------------------------------------
    public TopoElemCoordinateSystemExtractor(IToposolidCoordinateSystemStorage toposolidCoordinateSystemStorage,
        Storages.TopographyCoordinateSystemStorage.ITopographyCoordinateSystemStorage topographyCoordinateSystemStorage)
    {
        _toposolidCoordinateSystemStorage = toposolidCoordinateSystemStorage;
        _topographyCoordinateSystemStorage = topographyCoordinateSystemStorage;
    }


    //---------------------------------------------------------------
    public ITopoElemCoordinateSystem? Get(Element? element, int? version)
    {
        if (element == null)
            return null;
        // A Toposolid with a version below 2024 falls through to the TopographySurface test and
        // returns null.
        if (VersionIs2024OrHigher(version))
        {
            if (IsToposolid(element))
                return GetFromToposolid(element);
        }
        if (element is TopographySurface topographySurface)
            return GetFromTopographySurface(topographySurface);
        return null;
    }


    //---------------------------------------------------------------
    private bool IsToposolid(Element element) =>
        element is Toposolid;

    private bool VersionIs2024OrHigher(int? version)
    {
        switch (version)
        {
            // A missing version is treated as 2024 or higher; only a non-null value below 2024
            // returns false.
            case { } version2 when version2 < 2024:
                return false;
            default:
                return true;
        }
    }

    //---------------------------------------------------------------
    public void Save(Element? element, ITopoElemCoordinateSystem coordinateSystem, int? version)
    {
        if (element == null)
            return;
        // For a Toposolid with a version below 2024, nothing is saved, because the later
        // TopographySurface test cannot match a Toposolid.
        if (VersionIs2024OrHigher(version))
        {
            if (IsToposolid(element))
                SaveToToposolid(coordinateSystem);
        }
        if (element is TopographySurface topographySurface)
            SaveToTopographySurface(topographySurface, coordinateSystem);
    }


    //---------------------------------------------------------------
    private void SaveToToposolid(ITopoElemCoordinateSystem coordinateSystem)
    {
        // Only a SketchCoordinationSystem can be written back. It persists itself, which is why
        // the element is not passed on.
        if (coordinateSystem is not SketchCoordinationSystem sketchCoordinationSystem)
            return;
        sketchCoordinationSystem.SaveToElements();
    }
    private void SaveToTopographySurface(TopographySurface topographySurface, ITopoElemCoordinateSystem coordinateSystem)
    {
        // Any other ITopoElemCoordinateSystem implementation is skipped without saving.
        if (coordinateSystem is not Storages.TopographyCoordinateSystemStorage.TopographyCoordinateSystem topographyCoordinateSystem)
            return;
        _topographyCoordinateSystemStorage.Save(topographySurface, topographyCoordinateSystem);
    }


    //---------------------------------------------------------------
    private ITopoElemCoordinateSystem? GetFromTopographySurface(TopographySurface topographySurface)
    {
        var coordinateSystem = _topographyCoordinateSystemStorage.Get(topographySurface);
        // An invalid stored system is reported as null, so callers see it the same way as an
        // absent one.
        if (!coordinateSystem.IsValid)
            return null;
        return coordinateSystem;
    }

    /// <summary>
    /// The toposolid storage result is returned as is, with no IsValid check, unlike the
    /// TopographySurface path.
    /// </summary>
    private ITopoElemCoordinateSystem? GetFromToposolid(Element element) =>
        _toposolidCoordinateSystemStorage.Get(element as Toposolid);
}
