/*
 * Copies geometry relations from one element to another and classifies the openings hosted by a
 * floor. JoinAndCut stores the source's document in _doc, then mirrors solid-solid cuts in both
 * directions, geometry joins and instance void cuts onto the target. Each of these steps skips
 * relations already present and swallows API failures. Openings count as valid when their sketch
 * plane is horizontal; GetRelatedIds collects the non-horizontal sketched openings plus the
 * floor's inserts. Private helpers read _doc, so JoinAndCut or GetRelatedIds must set it first.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed class OpeningCutHandler : IDependencyResolver
{
    private Document _doc;
    private ElementClassFilter _openingFilter = new ElementClassFilter(typeof(Opening));

    public void JoinAndCut(Element source, Element target)
    {
        SetSource(source);
        AddSolidSolidCut(source, target);
        AddJoin(source, target);
        AddVoidInstances(source, target);
    }

    public IList<Opening> GetOpenings(Element element)
    {
        return element.GetDependentElements(_openingFilter)
            .Select(element.Document.GetElement)
            .Where(e => e is Opening)
            .OfType<Opening>()
            .ToList();
    }

    public IList<ElementId> GetRelatedIds(Element floor)
    {
        _doc = floor.Document;
        IList<ElementId> insertIds = GetInsertIds(floor);
        IList<ElementId> voidIds = GetVoidIds(floor);
        // Union drops ids present in both lists; void ids come first.
        return voidIds.Union(insertIds).ToList();
    }

    public IList<Opening> GetFloorOpenings(Floor floor)
    {
        return GetOpenings((Element)floor)
            .Where(op => op.SketchId != ElementId.InvalidElementId)
            .Where(IsValidOpening)
            .ToList();
    }

    public bool HasOpenings(Element tempSolid)
    {
        // A deleted or null element reports no openings instead of being queried.
        if (!IsValid(tempSolid))
            return false;
        return GetOpenings(tempSolid)
            .Any(IsValidOpening);
    }

    public bool HasFloorOpenings(Floor floor)
    {
        return floor.GetDependentElements(_openingFilter)
            .Select(floor.Document.GetElement)
            .Where(e => e is Opening)
            .Cast<Opening>()
            .Where(op => op.SketchId != ElementId.InvalidElementId)
            .Any(IsValidOpening);
    }

    private bool IsValid(Element element)
    {
        return element?.IsValidObject ?? false;
    }

    private IList<ElementId> GetInsertIds(Element floor)
    {
        ICollection<ElementId> insertedCutVoidInstances = InstanceVoidCutUtils.GetCuttingVoidInstances(floor);
        // The four flags ask FindInserts for rectangular openings, shadows, embedded walls and
        // shared embedded inserts; an element that is not a HostObject contributes none. Cutting
        // void instances are then removed from the result.
        var floorFindInserts = (floor as HostObject)?.FindInserts(true, true, true, true)
                               ?? new List<ElementId>();
        var allInserts = floorFindInserts
            .Except(insertedCutVoidInstances)
            .ToList();
        return allInserts;
    }

    private IList<ElementId> GetVoidIds(Element floor)
    {
        return GetOpenings(floor)
            .Where(op => op.SketchId != ElementId.InvalidElementId)
            .Where(IsInvalidOpening)
            .Select(fi => fi.Id)
            .ToList();
    }

    private bool IsValidOpening(Opening op)
    {
        XYZ op_normal =
            (op.Document.GetElement(op.SketchId) as Sketch)
            .SketchPlane
            .GetPlane()
            .Normal
            .Normalize();
        // Horizontal sketch planes pass whether the normal points up or down: (0,0,-1) is valid,
        // while a vertical plane with normal (1,0,0) is not.
        return op_normal.IsAlmostEqualTo(XYZ.BasisZ)
            || op_normal.IsAlmostEqualTo(XYZ.BasisZ.Negate());
    }

    private bool IsInvalidOpening(Opening op)
    {
        return !IsValidOpening(op);
    }

    private void AddVoidInstances(Element source, Element target)
    {
        ICollection<ElementId> voidIds = InstanceVoidCutUtils.GetCuttingVoidInstances(source);
        foreach (ElementId voidId in voidIds)
        {
            var familyInstance = _doc.GetElement(voidId);
            // Each cutting void of the source is added to the target unless it already cuts it; a
            // failure on one instance is ignored and the loop continues.
            if (!InstanceVoidCutUtils.InstanceVoidCutExists(target, familyInstance))
            {

                try
                {
                    InstanceVoidCutUtils.AddInstanceVoidCut(_doc, target, familyInstance);
                }
                catch
                {
                    // ignored
                }
            }
        }
    }

    private void AddJoin(Element source, Element target)
    {
        // Solids that cut the source are excluded from the joins to copy, because AddSolidSolidCut
        // carries those over as cuts.
        List<ElementId> existingCutSolids = SolidSolidCutUtils.GetCuttingSolids(source).ToList();

        List<ElementId> existingJoins = JoinGeometryUtils.GetJoinedElements(_doc, source)
            .Except(existingCutSolids)
            .ToList();
        foreach (var existingJoinElementId in existingJoins)
        {
            var existingJoin = _doc.GetElement(existingJoinElementId);
            if (!JoinGeometryUtils.AreElementsJoined(_doc, target, existingJoin))
            {
                try
                {
                    JoinGeometryUtils.JoinGeometry(_doc, target, existingJoin);
                }
                catch
                {
                    // ignored
                }
            }
        }
    }

    private void AddSolidSolidCut(Element source, Element target)
    {
        // The target must accept solid cuts and both elements must come from an appropriate
        // context; otherwise no cuts are copied.
        if (!SolidSolidCutUtils.IsAllowedForSolidCut(target)) 
            return;
        if (!SolidSolidCutUtils.IsElementFromAppropriateContext(source)) 
            return;
        if (!SolidSolidCutUtils.IsElementFromAppropriateContext(target)) 
            return;
      
        // After these two calls, solids that cut the source also cut the target, and elements the
        // source cuts are also cut by the target, wherever the API allows and accepts it.
        CutTargetFromSource(source, target);
        CutSourceFromTarget(source, target); 
    }

    private void CutSourceFromTarget(Element source, Element target)
    {
        foreach (var solidBeingCutId in SolidSolidCutUtils.GetSolidsBeingCut(source))
        {
            var solidBeingCut = _doc.GetElement(solidBeingCutId);
            TryAddCut(solidBeingCut, target);
        }
    }

    private void CutTargetFromSource(Element source, Element target)
    {
        foreach (var cuttingSolidId in SolidSolidCutUtils.GetCuttingSolids(source))
        {
            var cuttingSolid = _doc.GetElement(cuttingSolidId);
            TryAddCut(target, cuttingSolid);
        }
    }

    /// <summary>
    /// Going by the call order, the first argument is the element being cut and the second is the
    /// cutting element, as they are passed to CanElementCutElement and AddCutBetweenSolids. Pairs
    /// the API rejects, or that already have a cut, are skipped.
    /// </summary>
    private void TryAddCut(Element cuttingSolid, Element cutSolid)
    {
        CutFailureReason cfr;
        if (!SolidSolidCutUtils.CanElementCutElement(cutSolid, cuttingSolid, out cfr))
            return;
        
        bool isCutInvisible;
        if (SolidSolidCutUtils.CutExistsBetweenElements(cutSolid, cuttingSolid, out isCutInvisible))
            return;

        try
        {
            SolidSolidCutUtils.AddCutBetweenSolids(_doc, cuttingSolid, cutSolid);
        }
        catch
        {
            // ignored
        }
    }

    private void SetSource(Element source)
    {
        _doc = source.Document;
    }
}
