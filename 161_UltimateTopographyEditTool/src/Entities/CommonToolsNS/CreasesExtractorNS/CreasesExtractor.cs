/*
 * Collects crease curves for a topography element. Get resolves the id, then for a Toposolid
 * merges the edit creases currently on its slab shape with creases saved in storage, and for a
 * TopographySurface returns only the saved ones. Saved creases are held relative to a per-element
 * coordinate system and are mapped back into model space before they are returned. Get must run
 * first on each call, because it stores the document that the later regeneration step uses.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CreasesExtractorNS;

internal class CreasesExtractor : ICreasesExtractor
{
    private readonly IToposolidCoordinateSystemStorage _toposolidCoordinateSystemStorage;
    private readonly ICreaseInTopoElemStorage _creaseInTopoElemStorage;
    private readonly ITopographyCoordinateSystemStorage _topographyCoordinateSystemStorage;
    /// <summary>
    /// Set by Init on every Get call; GetCurrentCreases needs it to regenerate after enabling the
    /// shape editor.
    /// </summary>
    private Document _doc;

    public CreasesExtractor(IToposolidCoordinateSystemStorage toposolidCoordinateSystemStorage,
        ICreaseInTopoElemStorage creaseInTopoElemStorage,
        ITopographyCoordinateSystemStorage topographyCoordinateSystemStorage)
    {
        _toposolidCoordinateSystemStorage = toposolidCoordinateSystemStorage;
        _creaseInTopoElemStorage = creaseInTopoElemStorage;
        _topographyCoordinateSystemStorage = topographyCoordinateSystemStorage;
    }

    public IList<Curve> Get(Document doc, ElementId iniId)
    {
        Init(doc);

        if (iniId.Equals(ElementId.InvalidElementId))
        {
            return [];
        }

        var element = doc.GetElement(iniId);

        // A null element, or one of any other type, matches no case and falls through to the empty
        // list.
        switch (element)
        {
            case Toposolid topo1:
                return GetCreasesAsCurvesFromToposolid(topo1);
            case TopographySurface topo2:
                return GetSavedCreasesFromTopography(topo2);
        }

        return [];
    }

    private void Init(Document doc)
    {
        _doc = doc;
    }

    private IList<Curve> GetCreasesAsCurvesFromToposolid(Toposolid toposolid)
    {
        var currentCreases = GetCurrentCreases(toposolid);
        var savedCreases = GetSavedCreases(toposolid);

        // Live creases come first, then saved ones; a curve present in both lists is not
        // deduplicated.
        return currentCreases.Concat(savedCreases).ToList();
    }

    private IList<Curve> GetSavedCreasesFromTopography(TopographySurface topography)
    {
        var sketchCoordinationSystem = _topographyCoordinateSystemStorage.Get(topography);

        // Without a stored coordinate system the saved curves cannot be placed, so the result is
        // empty even if creases were saved.
        if (sketchCoordinationSystem == null)
        {
            return [];
        }

        return _creaseInTopoElemStorage.GetSavedCreases(topography)
            .Select(s => sketchCoordinationSystem.TransformFromSystem(s)).ToList();
    }

    private IList<Curve> GetSavedCreases(Toposolid toposolid)
    {
        var sketchCoordinationSystem = _toposolidCoordinateSystemStorage.Get(toposolid);

        if (sketchCoordinationSystem == null)
        {
            return [];
        }

        return _creaseInTopoElemStorage.GetSavedCreases(toposolid)
            .Select(s => sketchCoordinationSystem.TransformFromSystem(s)).ToList();
    }

    private IList<Curve> GetCurrentCreases(Toposolid toposolid)
    {
        using var editor = toposolid.GetSlabShapeEditor();

        // Enabling the editor changes the toposolid, and the regeneration makes SlabShapeCreases
        // reflect that change before it is read.
        if (editor.IsEnabled is false)
        {
            editor.Enable();
            _doc.Regenerate();
        }

        // Only user-edited creases are kept, and curves the API returns as null are dropped.
        return editor.SlabShapeCreases.Cast<SlabShapeCrease>().Where(x => x.CreaseType.Equals(SlabShapeCreaseType.Edit))
            .Select(s => s.GetCurve()).Where(x => x is not null).ToList();
    }
}
