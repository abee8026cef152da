/*
 * Copies cut and join relations from a source element onto another element, and decides which
 * cuts, joins, voids and openings belong to a topography element. CreateCuts first stores the
 * source document, then adds solid cuts in both directions, joins, and instance void cuts; a
 * failure on one item is caught and the loop goes on. Shaft checks switch an updater kind on,
 * trial-delete each shaft opening inside a rolled-back transaction group, and read the registrar's
 * ids before switching it off again. GetElementIdForCast and IsCurrentType choose what to collect
 * or test from the element kind paired with a target kind.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Converters;
using System.Collections.Generic;
using System.Linq;
using SurfaceKind = UltimateTopographyEditTool.Common.EnumsNS.TopoElemType; // SurfaceKind is 161's TopoElemType under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class OpeningCutCoordinator : IElementCopier
{
    private readonly IUpdaterRegistrar _updaterRegistrar;
    /// <summary>
    /// Read by the creation helpers to resolve ids and pass to Revit utilities. It is set by
    /// CreateCuts, GetElementIdForCast and IsCurrentType, so those helpers only work after one of
    /// these has run.
    /// </summary>
    private Document _sourceDoc;
    private ElementClassFilter _openingFilter = new ElementClassFilter(typeof(Opening));

    public OpeningCutCoordinator(IUpdaterRegistrar updaterRegistrar)
    {
        _updaterRegistrar = updaterRegistrar;
    }

    public void CreateCuts(Element sourceElement, Element linkElement)
    {
        // Must run first: all three steps below resolve ids through _sourceDoc.
        ИнитализироватьСервис(sourceElement);

        СоздатьВыемку(sourceElement, linkElement);
        СоединитьЭлементы(sourceElement, linkElement);
        СоздатьВыемкиИзПроемов(sourceElement, linkElement);
    }

    public IList<Opening> GetDependentOpenings(Element sourceElement)
    {
        // Dependent ids are resolved in the element's own document, and any that are not Opening
        // are dropped.
        return sourceElement.GetDependentElements(_openingFilter)
            .Select(sourceElement.Document.GetElement)
            .OfType<Opening>().ToList();
    }

    public IList<Opening> GetOpeningsAndShaftOpenings(Element sourceElement, bool includeShafts)
    {
        // The base list is the dependent openings lying in a horizontal plane. Shaft openings are
        // appended only when includeShafts is true.
        var openings = GetShaftOpeningsForHorizontal(sourceElement);
        if (!includeShafts) return openings;
        var shaftOpenings = GetShaftOpenings(sourceElement);
        return openings.Concat(shaftOpenings).ToList();
    }


    
    private IList<Opening> GetShaftOpenings(Element sourceElement)
    {
        try
        {
            // The finally block switches the updater kind off even if a query throws, so it stays
            // on only during the trial deletions.
            _updaterRegistrar.SetEnabled(UpdaterKind.ShaftAffectedElements, true);
            return GetAffectingOpenings(sourceElement)
                .Where(r => HasValidDelete(r, sourceElement))
                .ToList();
        }
        finally
        {
            _updaterRegistrar.SetEnabled(UpdaterKind.ShaftAffectedElements, false);
        }
    }

    private IList<Opening> GetShaftOpeningsForHorizontal(Element sourceElement)
    {
        return GetDependentOpenings(sourceElement)
            .Where(IsHorizontalVoid).ToList();

    }

    private IList<ElementId> GetCutVoids(Element sourceElement)
    {
        var cuttingVoidInstaces = InstanceVoidCutUtils.GetCuttingVoidInstances(sourceElement);
        // Takes all inserts of a host minus the void instances that cut it. Example: inserts
        // {A,B,C} and cutting voids {B} give {A,C}. A non-HostObject gives an empty list.
        return ((sourceElement as HostObject)?.FindInserts(true, true, true, true) ?? new List<ElementId>())
            .Except(cuttingVoidInstaces).ToList();
    }

    private bool IsHorizontalVoid(Opening opening)
    {
        // An opening with no sketch falls back to BasisZ, so it counts as horizontal.
        var normal = opening.Document.GetElement(opening.SketchId) is Sketch openingSketch
            ? openingSketch.SketchPlane.GetPlane().Normal.Normalize()
            : XYZ.BasisZ;
        // The normal is tested against both +Z and -Z, so a horizontal sketch plane matches
        // whichever way it faces.
        return normal.IsAlmostEqualTo(XYZ.BasisZ) || normal.IsAlmostEqualTo(-XYZ.BasisZ);

    }

    private void СоздатьВыемкиИзПроемов(Element sourceElement, Element linkElement)
    {
        var openings = InstanceVoidCutUtils.GetCuttingVoidInstances(sourceElement);
        foreach (var opening in openings)
        {
            var источникПроема = _sourceDoc.GetElement(opening);
            // Existing cuts are skipped, so calling CreateCuts again does not try to add the same
            // cut twice.
            if (InstanceVoidCutUtils.InstanceVoidCutExists(linkElement, источникПроема))
                continue;
            try
            {
                InstanceVoidCutUtils.AddInstanceVoidCut(_sourceDoc, linkElement, источникПроема);
            }
            catch { }
        }
    }

    private void СоединитьЭлементы(Element sourceElement, Element linkElement)
    {
        var cutSolids = SolidSolidCutUtils.GetCuttingSolids(sourceElement).ToList();
        // These are the elements joined to the source, minus those that cut it as solids, which
        // the solid cut step handles.
        var joinedElements = JoinGeometryUtils.GetJoinedElements(_sourceDoc, sourceElement).ToList()
            .Except(cutSolids).ToList();
        foreach (var joinedElementId in joinedElements)
        {
            var joinedElement = _sourceDoc.GetElement(joinedElementId);
            if (JoinGeometryUtils.AreElementsJoined(_sourceDoc, linkElement, joinedElement))
                continue;
            try
            {
                JoinGeometryUtils.JoinGeometry(_sourceDoc, linkElement, joinedElement);
            }
            catch { }
        }
    }

    private void СоздатьВыемку(Element sourceElement, Element linkElement)
    {
        // All three checks must pass; otherwise no solid cuts are made in either direction.
        if (!SolidSolidCutUtils.IsAllowedForSolidCut(linkElement))
            return;
        if (!SolidSolidCutUtils.IsElementFromAppropriateContext(sourceElement))
            return;
        if (!SolidSolidCutUtils.IsElementFromAppropriateContext(linkElement))
            return;
        // The new element is cut by each solid that cuts the source.
        ВырезатьСушествующееТелоНовым(sourceElement, linkElement);
        // The new element cuts each solid that the source was cutting, mirroring the source's
        // relations.
        ВырезатьНовоеТелоСушествующим(sourceElement, linkElement);
    }

    private void ВырезатьНовоеТелоСушествующим(Element sourceElement, Element linkElement)
    {
        var solidElementIdsBeingCut = SolidSolidCutUtils.GetSolidsBeingCut(sourceElement);
        foreach (var solidId in solidElementIdsBeingCut)
        {
            var solidElement = _sourceDoc.GetElement(solidId);
            СоздатьВыемкуСолидов(solidElement, linkElement);
        }
    }

    private void ВырезатьСушествующееТелоНовым(Element sourceElement, Element linkElement)
    {
        var cutSolids = SolidSolidCutUtils.GetCuttingSolids(sourceElement);
        foreach (var solidId in cutSolids)
        {
            var solidElement = _sourceDoc.GetElement(solidId);
            СоздатьВыемкуСолидов(linkElement, solidElement);
        }
    }

    /// <summary>
    /// modElement is the element being cut and cutSolid is the cutter. The method returns early
    /// when Revit rejects the pair or when a cut already exists between them in either order.
    /// </summary>
    private void СоздатьВыемкуСолидов(Element modElement, Element cutSolid)
    {
        var failureReason = new CutFailureReason();
        if (!SolidSolidCutUtils.CanElementCutElement(cutSolid, modElement, out failureReason))
            return;
        bool bCutOrder;
        if (SolidSolidCutUtils.CutExistsBetweenElements(cutSolid, modElement, out bCutOrder))
            return;
        try
        {
            SolidSolidCutUtils.AddCutBetweenSolids(_sourceDoc, modElement, cutSolid);
        }
        catch { }
    }

    private void ИнитализироватьСервис(Element sourceElement)
    {
        _sourceDoc = sourceElement.Document;
    }

    public bool Match(Element oldElem, bool includeShafts)
    {
        // && binds tighter than ||. The costly shaft check, with its trial deletions, runs only
        // when includeShafts is set and the hosting test is false.
        return IsHostingOpening(oldElem) || includeShafts && IsAffectedOpenings(oldElem);
    }

    private bool IsAffectedOpenings(Element oldElem)
    {
        try
        {
            _updaterRegistrar.SetEnabled(UpdaterKind.ShaftAffectedElements, true);
            return GetAffectingOpenings(oldElem).Any(r => HasValidDelete(r, oldElem));
        }
        finally
        {
            _updaterRegistrar.SetEnabled(UpdaterKind.ShaftAffectedElements, false);
        }
    }

    private bool HasValidDelete(Opening opening, Element oldElem)
    {
        // The group is always rolled back, which undoes the deletion committed inside
        // IsValidBeforeDelete, so the document is left unchanged.
        TransactionGroup tG = new TransactionGroup(oldElem.Document);
        try
        {
            tG.Start("Включить в дату");
            var result = IsValidBeforeDelete(opening, oldElem);
            tG.RollBack();
            return result;
        }
        finally
        {
            tG.Dispose();
        }
    }

    private bool IsValidBeforeDelete(Opening opening, Element oldElem)
    {
        Transaction t = new Transaction(oldElem.Document);
        try
        {
            t.Start("Включить в дату");
            // The inner commit applies the deletion before the registrar's ids are read. The
            // result is whether oldElem's id is among them.
            oldElem.Document.Delete(opening.Id);
            t.Commit();
            return _updaterRegistrar.GetFigureElementIds().Any(openingId => openingId == oldElem.Id);
        }
        finally
        {
            t.Dispose();
        }
    }

    private IList<Opening> GetAffectingOpenings(Element element)
    {
        // Collects every shaft opening in the document, not only those near the element, which
        // just supplies the document. Each one may then get a trial deletion.
        return new FilteredElementCollector(element.Document)
            .OfClass(typeof(Opening))
            .OfCategory(BuiltInCategory.OST_ShaftOpening)
            .OfType<Opening>()
            .ToList();
    }


    private bool IsHostingOpening(Element oldElem)
    {
        // Only openings with a rectangular boundary and a horizontal sketch plane count here.
        return oldElem.GetDependentElements(_openingFilter).Select(r => oldElem.Document.GetElement(r))
            .OfType<Opening>().Where(x => x.IsRectBoundary).Any(IsHorizontalVoid);

    }

    /// <summary>
    /// Example: a Toposolid with target Toposolid gives vertical openings plus non-cutting inserts.
    /// A Toposolid with target TopographySurface gives all cutting relations. Any other pairing,
    /// including a TopographySurface element, gives an empty list.
    /// </summary>
    public IList<ElementId> GetElementIdForCast(Element element, SurfaceKind типФундамента)
    {
        _sourceDoc = element.Document;
        var типЭлемента = GetЭлементТипФундамента(element);
        if (IsHostingToFundament(типЭлемента, типФундамента))
            return GetFamilyElementIds(element);
        if (IsFundamentDefferentShape(типЭлемента, типФундамента))
            return GetCuttingElementIds(element);

        return new List<ElementId>();
    }

    private IList<ElementId> GetFamilyElementIds(Element element)
    {
        var hoting = GetCutVoidsForVertical(element);
        var cutVoids = GetCutVoids(element);
        // Union removes ids that appear in both lists.
        return hoting.Union(cutVoids).ToList();
    }

    private IList<ElementId> GetCutVoidsForVertical(Element element)
    {
        return GetDependentOpenings(element).Where(r => IsVertical(r)).Select(r => r.Id).ToList();
    }

    private IList<ElementId> GetCuttingElementIds(Element element)
    {
        var solidIds = GetCuttingSolids(element);
        var joinedIds = GetCuttingJoined(element);
        var cutVoidsId = GetCuttingCutVoids(element);
        var cutVoidIds = GetCutVoids(element);
        var verticalVoidIds = GetCutVoidsForVertical(element);
        // GetCuttingCutVoids returns exactly the void instances that GetCutVoids excludes, so
        // together they cover all inserts plus the cutting voids. Union removes duplicates across
        // all five lists.
        return solidIds.Union(joinedIds).Union(cutVoidsId).Union(cutVoidIds).Union(verticalVoidIds).ToList();
    }

    private IList<ElementId> GetCuttingCutVoids(Element element)
    {
        return InstanceVoidCutUtils.GetCuttingVoidInstances(element).ToList();
    }

    private IList<ElementId> GetCuttingJoined(Element element)
    {
        return JoinGeometryUtils.GetJoinedElements(element.Document, element).ToList();
    }

    private IList<ElementId> GetCuttingSolids(Element element)
    {
        return SolidSolidCutUtils.GetCuttingSolids(element).ToList();
    }

    /// <summary>
    /// Uses the same kind pairing as GetElementIdForCast, but only tests whether any such relation
    /// exists. Unmatched pairs return false.
    /// </summary>
    public bool IsCurrentType(Element element, SurfaceKind типФундамента)
    {
        _sourceDoc = element.Document;
        var типЭлемента = GetЭлементТипФундамента(element);
        if (IsHostingToFundament(типЭлемента, типФундамента))
            return IsFundamentFamily(element);
        if (IsFundamentDefferentShape(типЭлемента, типФундамента))
            return IsFundamentHost(element);

        return false;
    }

    private bool IsFundamentFamily(Element element)
    {
        return IsCutVoidWall(element) || IsCutVoidForVerticalShaft(element);
    }

    private bool IsFundamentDefferentShape(SurfaceKind типЭлемента, SurfaceKind типФундамента)
    {
        return типЭлемента.Equals(SurfaceKind.Toposolid) &&
               типФундамента.Equals(SurfaceKind.TopographySurface);
    }

    private bool IsHostingToFundament(SurfaceKind типЭлемента, SurfaceKind типФундамента)
    {
        return типЭлемента.Equals(SurfaceKind.Toposolid) &&
               типФундамента.Equals(SurfaceKind.Toposolid);
    }

    private bool IsFundamentHost(Element oldElement)
    {
        // Short-circuiting means IsAffectedOpenings, with its trial deletions, runs only when
        // every cheaper test is false.
        return IsCutTheseElements(oldElement) || IsVoidTheseElements(oldElement) || IsCutVoidForHorizontalShaft(oldElement) || 
            IsCutVoidForVerticalShaft(oldElement) || IsCutVoidWall(oldElement) || IsAffectedOpenings(oldElement);
    }

    private bool IsCutVoidWall(Element oldElement)
    {
        return oldElement.GetDependentElements(_openingFilter).Any();
    }

    private bool IsCutVoidForHorizontalShaft(Element oldElement)
    {
        return InstanceVoidCutUtils.GetCuttingVoidInstances(oldElement).Any();
    }

    private bool IsCutVoidForVerticalShaft(Element oldElement)
    {
        return GetCutVoids(oldElement).Any();
    }

    private bool IsVoidTheseElements(Element oldElement)
    {
        return JoinGeometryUtils.GetJoinedElements(oldElement.Document, oldElement).Any();
    }

    private bool IsCutTheseElements(Element oldElement)
    {
        return SolidSolidCutUtils.GetCuttingSolids(oldElement).Any();
    }

    /// <summary>
    /// Any element that is neither kind maps to Invalid, which matches no pairing, so callers
    /// return an empty list or false.
    /// </summary>
    private SurfaceKind GetЭлементТипФундамента(Element element)
    {
        switch (element)
        {
            case Toposolid _:
                return SurfaceKind.Toposolid;
            case TopographySurface _:
                return SurfaceKind.TopographySurface;
            default:
                return SurfaceKind.Invalid;
        }
    }

    private bool IsVertical(Opening opening)
    {
        // Any opening not facing ±Z, including one on a sloped sketch plane, counts as vertical.
        return !IsHorizontalVoid(opening);
    }
}
