/*
 * Caches, per picked element, the groups of linked plane references produced by the face selector,
 * so repeated picks on the same element reuse the first result. SubReferences() must be called
 * before any lookup, because it creates the dictionary, and any later call clears it.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

sealed class ReferenceGroupCache : ISubReferenceProvider {
    private readonly IFaceSelector _faceSelector;
    private readonly IReferenceComparer _referenceComparer;

    private Dictionary<Reference, IList<List<Reference>>> _pickedReferences;

    public ReferenceGroupCache(IFaceSelector faceSelector, IReferenceComparer referenceComparer) {
        _faceSelector = faceSelector;
        _referenceComparer = referenceComparer;
    }

    public IList<List<Reference>> SubReferences(Reference pickedRef) {
        return GetPickedRefRange(pickedRef);
    }

    private IList<List<Reference>> GetPickedRefRange(Reference pickedRef) {
        return GetCachedReferences(pickedRef) ?? CreateCachedReferences(pickedRef);
    }

    private IList<List<Reference>> CreateCachedReferences(Reference pickedRef) {
        var refs = _faceSelector.GetSubFaceGroups(pickedRef).GetLinkedPlaneReferences(pickedRef);
        _pickedReferences.Add(pickedRef, refs);

        return refs;
    }

    private IList<List<Reference>> GetCachedReferences(Reference pickedRef) {
        // Matches by ElementId, not by the Reference key, so another pick on the same element
        // returns the groups computed for the first pick.
        var cachedRefs =
            _pickedReferences
                .FirstOrDefault(x => Equals(x.Key.ElementId, pickedRef.ElementId));

        // No match yields the default pair with a null key. This is reported as null, so the
        // groups are computed and stored.
        if (cachedRefs.Equals(new KeyValuePair<Reference, IList<List<Reference>>>())) return null;
        return cachedRefs.Value;
    }

    public void SubReferences() {
        _pickedReferences =
            new Dictionary<Reference, IList<List<Reference>>>();
    }
}
