/*
 * Copies cut, void-cut and join relationships from one topography element to another, and inspects
 * an element's openings, cutting solids, joins and inserts. RepeatCutAndJoins stores the source's
 * document in _doc, and each repeat step resolves ids through it; GetFailingIds and
 * AnyCutsToRepeat set _doc themselves and choose a branch from the pairing of the source's kind
 * with a target kind. Openings are sorted by whether their sketch plane is horizontal. A shaft
 * opening is tested against an element by deleting it inside a transaction group that is then
 * rolled back, while the shaft updater is enabled and records which elements the delete modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.UpdatersNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.CutManagerNS;

internal class CutManager : ICutManager
{
    private readonly IUpdatersManager _updatersManager;
    /// <summary>
    /// Holds the document of the element last passed to Init, GetFailingIds or AnyCutsToRepeat. The
    /// repeat steps resolve every id through it, so it has to be the source element's document.
    /// </summary>
    private Document _doc;

    /// <summary>
    /// Used with GetDependentElements to keep only Opening ids; the shaft category is filtered out
    /// later, per caller.
    /// </summary>
    private ElementClassFilter _openingsFilter =
        new ElementClassFilter(typeof(Opening));

    public CutManager(IUpdatersManager updatersManager)
    {
        _updatersManager = updatersManager;
    }

    /// <summary>
    /// Solid-solid cuts are repeated first, then instance void cuts, then joins. The join step
    /// skips ids that cut the source, because the first step already handles those.
    /// </summary>
    public void RepeatCutAndJoins(Element sourceElement, Element destinationElement)
    {
        Init(sourceElement);

        RepeatSolidSolidCut(sourceElement, destinationElement);
        RepeatInstanceVoidCuts(sourceElement, destinationElement);
        RepeatJoins(sourceElement, destinationElement);
    }

    /// <summary>
    /// Dependent opening ids are resolved through the element's own document, and shaft-category
    /// openings are dropped.
    /// </summary>
    public IList<Opening> GetOpenings(Element element)
    {
        return element.GetDependentElements(_openingsFilter)
            .Select(element.Document.GetElement)
            .Where(x => x.Category.BuiltInCategory.Equals(BuiltInCategory.OST_ShaftOpening) == false)
            .OfType<Opening>().ToList();
    }

    /// <summary>
    /// Returns the openings whose sketch plane is horizontal. When the flag is set, it also appends
    /// each shaft in the document whose trial delete modifies elem. For example, two flat openings
    /// plus one intersecting shaft give three results.
    /// </summary>
    public IList<Opening> GetFlatOpenings(Element elem, bool includeShaftOpenings)
    {
        var verticalOpenings = GetVerticalOpenings(elem);
        if (includeShaftOpenings == false)
        {
            return verticalOpenings;
        }

        var shaftOpenings = GetShaftOpeningsIntersectElem(elem);
        return verticalOpenings.Concat(shaftOpenings).ToList();
    }

    /// <summary>
    /// Every shaft opening in the whole document is probed, not only the ones that depend on elem.
    /// </summary>
    private IList<Opening> GetShaftOpeningsIntersectElem(Element elem)
    {
        try
        {
            // The shaft updater is switched on only for the probe so that shaft deletions
            // are recorded; the finally block turns it off again even when a probe throws.
            _updatersManager.SetUpdaterEnable(UpdaterType.CheckShaftAffectedElementsUpdater, true);
            return GetShaftOpenings(elem)
                .Where(x => IntersectsElem(x, elem))
                .ToList();
        }
        finally
        {
            _updatersManager.SetUpdaterEnable(UpdaterType.CheckShaftAffectedElementsUpdater, false);
        }
    }

    private IList<Opening> GetVerticalOpenings(Element elem)
    {
        return GetOpenings(elem)
            .Where(IsFlatSketch)
            .ToList();
    }


    /// <summary>
    /// Collects inserts from FindInserts with all four inclusion flags on, then removes the void
    /// instances that already cut the element; Except also drops duplicates. A non-HostObject
    /// element yields an empty list.
    /// </summary>
    private IList<ElementId> GetOtherInsertIds(Element element)
    {
        var voidIds = InstanceVoidCutUtils.GetCuttingVoidInstances(element);

        var insertIde = (element as HostObject)?.FindInserts(true, true, true, true);
        insertIde ??= new List<ElementId>();

        return insertIde.Except(voidIds).ToList();
    }

    /// <summary>
    /// Complement of GetVerticalOpenings: the non-shaft openings whose sketch plane is tilted or
    /// vertical, returned as ids.
    /// </summary>
    private IList<ElementId> GetNotVerticalOpenings(Element element)
    {
        return GetOpenings(element)
            .Where(s => IsFlatSketch(s) == false)
            .Select(s => s.Id)
            .ToList();
    }

    /// <summary>
    /// True when the sketch plane normal is +Z or -Z within the API's tolerance. An opening without
    /// a sketch counts as flat, because the normal falls back to BasisZ. A sketch on a level with
    /// normal (0,0,1) gives true; a sketch on a plane with normal (1,0,0) gives false.
    /// </summary>
    private bool IsFlatSketch(Opening opening)
    {
        var sketch = opening.Document.GetElement(opening.SketchId) as Sketch;
        var normal = sketch?.SketchPlane.GetPlane().Normal.Normalize();
        normal ??= XYZ.BasisZ;

        if (normal.IsAlmostEqualTo(XYZ.BasisZ))
        {
            return true;
        }

        return normal.IsAlmostEqualTo(XYZ.BasisZ.Negate());
    }

    /// <summary>
    /// Each void instance that cuts the source is added as a cut on the destination unless that cut
    /// already exists. If AddInstanceVoidCut throws, the exception is caught and the loop moves on
    /// to the next void.
    /// </summary>
    private void RepeatInstanceVoidCuts(Element sourceElement, Element destinationElement)
    {
        foreach (var cuttingVoid in InstanceVoidCutUtils.GetCuttingVoidInstances(sourceElement))
        {
            var elem = _doc.GetElement(cuttingVoid);
            if (InstanceVoidCutUtils.InstanceVoidCutExists(destinationElement, elem))
            {
                continue;
            }

            try
            {
                InstanceVoidCutUtils.AddInstanceVoidCut(_doc, destinationElement, elem);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Joins the destination to every element joined to the source, except the source's cutting
    /// solids. Pairs that are already joined are skipped, and a throwing JoinGeometry call is
    /// caught so the rest still run.
    /// </summary>
    private void RepeatJoins(Element sourceElement, Element destinationElement)
    {
        var cuttingSolids = SolidSolidCutUtils.GetCuttingSolids(sourceElement)
            .ToList();
        var ids2 = JoinGeometryUtils.GetJoinedElements(_doc, sourceElement)
            .Except(cuttingSolids);

        foreach (var id in ids2)
        {
            var elem = _doc.GetElement(id);
            if (JoinGeometryUtils.AreElementsJoined(_doc, destinationElement, elem))
            {
                continue;
            }

            try
            {
                JoinGeometryUtils.JoinGeometry(_doc, destinationElement, elem);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Proceeds only when the destination may take part in solid cuts and both elements pass the
    /// context check. It then copies the cuts in both directions.
    /// </summary>
    private void RepeatSolidSolidCut(Element sourceElement, Element destinationElement)
    {
        if (SolidSolidCutUtils.IsAllowedForSolidCut(destinationElement) == false)
        {
            return;
        }

        if (SolidSolidCutUtils.IsElementFromAppropriateContext(sourceElement) == false)
        {
            return;
        }

        if (SolidSolidCutUtils.IsElementFromAppropriateContext(destinationElement) == false)
        {
            return;
        }

        CutFromDestinationElement(sourceElement, destinationElement);
        CutByDestinationElement(sourceElement, destinationElement);
    }

    /// <summary>
    /// Each solid that the source cuts is passed to MakeSolidSolidCut as the element to be cut,
    /// with the destination as the cutter, so the destination takes over the source's cutting role.
    /// The local named cuttingElement holds the solid being cut.
    /// </summary>
    private void CutByDestinationElement(Element sourceElement, Element destinationElement)
    {
        foreach (var solidBeingCutId in SolidSolidCutUtils.GetSolidsBeingCut(sourceElement))
        {
            var cuttingElement = _doc.GetElement(solidBeingCutId);
            MakeSolidSolidCut(cuttingElement, destinationElement);
        }
    }

    /// <summary>
    /// Each solid that cuts the source is made to cut the destination as well.
    /// </summary>
    private void CutFromDestinationElement(Element sourceElement, Element destinationElement)
    {
        foreach (var cuttingId in SolidSolidCutUtils.GetCuttingSolids(sourceElement))
        {
            var cuttingElement = _doc.GetElement(cuttingId);
            MakeSolidSolidCut(destinationElement, cuttingElement);
        }
    }

    /// <summary>
    /// The first parameter is the element to be cut and the second is the cutter. The method
    /// returns early when the API reports the cut as impossible or when a cut already exists
    /// between the pair; an exception from AddCutBetweenSolids is caught.
    /// </summary>
    private void MakeSolidSolidCut(Element destinationElement, Element cuttingElem)
    {
        if (SolidSolidCutUtils.CanElementCutElement(cuttingElem, destinationElement,
                out CutFailureReason _) == false)
        {
            return;
        }

        if (SolidSolidCutUtils.CutExistsBetweenElements(cuttingElem, destinationElement, out _))
        {
            return;
        }

        try
        {
            SolidSolidCutUtils.AddCutBetweenSolids(_doc, destinationElement, cuttingElem);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Must run before the repeat steps, because they resolve ids through _doc.
    /// </summary>
    private void Init(Element floor)
    {
        _doc = floor.Document;
    }

    /// <summary>
    /// Flat non-shaft openings are checked first. Shaft probing, which deletes and rolls back
    /// shafts, runs only when none are found and the flag is set.
    /// </summary>
    public bool DoFlatOpeningsExist(Element elem, bool includeShaftOpenings)
    {
        if (DoFlatExactlyOpeningsExist(elem))
        {
            return true;
        }

        if (includeShaftOpenings)
        {
            return DoAnyShaftOpeningIntersectElem(elem);
        }

        return false;
    }

    /// <summary>
    /// Any stops at the first shaft whose probe reports elem, so later shafts are not deleted and
    /// rolled back. The finally block disables the updater again.
    /// </summary>
    private bool DoAnyShaftOpeningIntersectElem(Element elem)
    {
        try
        {
            _updatersManager.SetUpdaterEnable(UpdaterType.CheckShaftAffectedElementsUpdater, true);
            return GetShaftOpenings(elem)
                .Any(x => IntersectsElem(x, elem));
        }
        finally
        {
            _updatersManager.SetUpdaterEnable(UpdaterType.CheckShaftAffectedElementsUpdater, false);
        }
    }

    /// <summary>
    /// The group rolls back the delete that DeleteShaft committed, leaving the document unchanged.
    /// The result is captured before the rollback.
    /// </summary>
    private bool IntersectsElem(Opening opening, Element elem)
    {
        using (var tr = new TransactionGroup(elem.Document, "t"))
        {
            tr.Start();
            var result = DeleteShaft(opening, elem);
            tr.RollBack();
            return result;
        }
    }

    /// <summary>
    /// Reports whether deleting this shaft modified elem, read from the updaters manager after the
    /// commit, when the updater has recorded the delete; the commit is undone by the caller's
    /// rollback.
    /// </summary>
    private bool DeleteShaft(Opening opening, Element elem)
    {
        using (var t = new Transaction(elem.Document, "ts"))
        {
            t.Start();
            // The ids of an earlier probe are dropped, so a delete that changes no toposolid reads none.
            _updatersManager.GetShaftDeleteModifiedElements().Clear();
            elem.Document.Delete(opening.Id);
            t.Commit();
            var result = _updatersManager.GetShaftDeleteModifiedElements().Any(x => x.Equals(elem.Id));
            return result;
        }
    }

    /// <summary>
    /// Collects every shaft-category Opening in the whole document, whatever elem is.
    /// </summary>
    private IList<Opening> GetShaftOpenings(Element elem)
    {
        return new FilteredElementCollector(elem.Document)
            .OfClass(typeof(Opening))
            .OfCategory(BuiltInCategory.OST_ShaftOpening)
            .OfType<Opening>()
            .ToList();
    }

    /// <summary>
    /// Same test as GetVerticalOpenings, but it stops at the first match. The `is Opening` check
    /// drops non-Opening and null elements before the cast.
    /// </summary>
    private bool DoFlatExactlyOpeningsExist(Element elem)
    {
        return elem.GetDependentElements(_openingsFilter)
            .Select(elem.Document.GetElement)
            .Where(x => x is Opening)
            .Cast<Opening>()
            .Where(x => x.Category.BuiltInCategory.Equals(BuiltInCategory.OST_ShaftOpening) == false)
            .Any(IsFlatSketch);
    }

    /// <summary>
    /// Chooses a collector from the pairing. A Toposolid source with a TopographySurface target
    /// returns the union of five id sets. A TopographySurface or unsupported source returns an
    /// empty list, because both pairing checks require a Toposolid source.
    /// </summary>
    public IList<ElementId> GetFailingIds(Element iniElement, TopoElemType topoElemType)
    {
        _doc = iniElement.Document;
        var iniElemType = GetElemType(iniElement);
        if (IsToposolidToToposolid(iniElemType, topoElemType))
        {
            return GetFailingIdsToposolidToToposolid(iniElement);
        }

        if (IsToposolidToTopographySurface(iniElemType, topoElemType))
        {
            return GetFailingIdsToposolidToTopographySurface(iniElement);
        }

        return new List<ElementId>();
    }

    /// <summary>
    /// Union removes duplicates, so an id that is both joined and cutting appears once.
    /// </summary>
    private IList<ElementId> GetFailingIdsToposolidToTopographySurface(Element iniElement)
    {
        var solidSolidCuts = GetSolidSolidCuts(iniElement);
        var joinGeometryIds = GetJoinGeometryIds(iniElement);
        var instanceCutIds = GetInstanceCutIds(iniElement);
        var otherInsertIds = GetOtherInsertIds(iniElement);
        var notVerticalOpenings = GetNotVerticalOpenings(iniElement);
        return solidSolidCuts
            .Union(joinGeometryIds)
            .Union(instanceCutIds)
            .Union(otherInsertIds)
            .Union(notVerticalOpenings)
            .ToList();
    }

    private IList<ElementId> GetInstanceCutIds(Element iniElement)
    {
        return InstanceVoidCutUtils.GetCuttingVoidInstances(iniElement)
            .ToList();
    }

    private IList<ElementId> GetJoinGeometryIds(Element iniElement)
    {
        return JoinGeometryUtils.GetJoinedElements(iniElement.Document, iniElement)
            .ToList();
    }

    private IList<ElementId> GetSolidSolidCuts(Element iniElement)
    {
        return SolidSolidCutUtils.GetCuttingSolids(iniElement)
            .ToList();
    }

    /// <summary>
    /// For a Toposolid target, only the non-flat openings and the other inserts are collected.
    /// </summary>
    private IList<ElementId> GetFailingIdsToposolidToToposolid(Element element)
    {
        var notVerticalOpenings = GetNotVerticalOpenings(element);
        var otherInsertIds = GetOtherInsertIds(element);

        return notVerticalOpenings
            .Union(otherInsertIds)
            .ToList();
    }

    /// <summary>
    /// Uses the same dispatch as GetFailingIds; unsupported pairings return false.
    /// </summary>
    public bool AnyCutsToRepeat(Element iniElement, TopoElemType topoElemType)
    {
        _doc = iniElement.Document;
        var iniElemType = GetElemType(iniElement);
        if (IsToposolidToToposolid(iniElemType, topoElemType))
        {
            return AnyCutsToRepeatToposolidToToposolid(iniElement);
        }

        if (IsToposolidToTopographySurface(iniElemType, topoElemType))
        {
            return AnyCutsToRepeatToposolidToTopographySurface(iniElement);
        }

        return false;
    }

    /// <summary>
    /// The || chain short-circuits, and the shaft probe comes last, so shafts are deleted and
    /// rolled back only when every cheaper check is false. AnyOpenings counts every dependent
    /// Opening, flat, tilted or shaft.
    /// </summary>
    private bool AnyCutsToRepeatToposolidToTopographySurface(Element iniElement)
    {
        return
            AnySolidSolidCut(iniElement) ||
            AnyJoinElements(iniElement) ||
            AnyVoidCutUtils(iniElement) ||
            DoInPlaceCutsExist(iniElement) ||
            AnyOpenings(iniElement) ||
            DoAnyShaftOpeningIntersectElem(iniElement);
    }

    private bool AnyOpenings(Element elem)
    {
        return elem.GetDependentElements(_openingsFilter).Any();
    }

    private bool AnyVoidCutUtils(Element iniElement)
    {
        return InstanceVoidCutUtils.GetCuttingVoidInstances(iniElement)
            .Any();
    }

    private bool AnyJoinElements(Element iniElement)
    {
        return JoinGeometryUtils.GetJoinedElements(iniElement.Document, iniElement)
            .Any();
    }

    private bool AnySolidSolidCut(Element iniElement)
    {
        return SolidSolidCutUtils.GetCuttingSolids(iniElement)
            .Any();
    }

    /// <summary>
    /// True for any dependent opening, flat or not, or for any insert that is not a void cut.
    /// </summary>
    private bool AnyCutsToRepeatToposolidToToposolid(Element iniElement)
    {
        return DoOpeningsExist(iniElement) ||
               DoInPlaceCutsExist(iniElement);
    }

    private bool DoInPlaceCutsExist(Element iniElement)
    {
        var any = GetOtherInsertIds(iniElement)
            .Any();
        return any;
    }

    private bool DoOpeningsExist(Element elem)
    {
        return elem.GetDependentElements(_openingsFilter).Any();
    }

    /// <summary>
    /// True only when the source is a Toposolid and the target kind is TopographySurface.
    /// </summary>
    private bool IsToposolidToTopographySurface(TopoElemType iniElemType, TopoElemType topoElemType)
    {
        if (iniElemType.Equals(TopoElemType.Toposolid))
        {
            return topoElemType.Equals(TopoElemType.TopographySurface);
        }

        return false;
    }

    /// <summary>
    /// True only when both the source and the target kind are Toposolid.
    /// </summary>
    private bool IsToposolidToToposolid(TopoElemType iniElemType, TopoElemType topoElemType)
    {
        if (iniElemType.Equals(TopoElemType.Toposolid))
        {
            return topoElemType.Equals(TopoElemType.Toposolid);
        }

        return false;
    }

    /// <summary>
    /// Any other element maps to NonSupport, which makes both dispatchers fall through to their
    /// default.
    /// </summary>
    private TopoElemType GetElemType(Element iniElement)
    {
        if (iniElement is Toposolid)
        {
            return TopoElemType.Toposolid;
        }

        if (iniElement is TopographySurface)
        {
            return TopoElemType.TopographySurface;
        }

        return TopoElemType.NonSupport;
    }
}
