/*
 * Caches, per base reference, the reference groups produced by a grouper from
 * referenceGroupFactory, so a later request for an equivalent reference reuses the first result.
 * Reset must run before the first GroupReferences call, because Reset is what creates the cache
 * dictionary.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CachedLoopProvider : IReferenceGrouper3
{
    private readonly IReferenceGroupFactory referenceGroupFactory;
    private readonly IReferenceComparer referenceComparer;

    /// <summary>
    /// Null until Reset runs. Keys are matched through referenceComparer in GetStorageResults, not
    /// by the dictionary's own key equality.
    /// </summary>
    private Dictionary<Reference, IList<List<Reference>>> _referenceMatchingStorage;

    public CachedLoopProvider(IReferenceGroupFactory referenceGroupFactory, IReferenceComparer referenceComparer)
    {
        this.referenceGroupFactory = referenceGroupFactory;
        this.referenceComparer = referenceComparer;
    }

    public IList<List<Reference>> GroupReferences(Reference baseReference)
    {
        // A null from the cache lookup means no equivalent key was stored, so a fresh result is
        // generated and cached.
        return GetStorageResults(baseReference) ?? GenerateResults(baseReference);
    }

    private IList<List<Reference>> GenerateResults(Reference baseReference)
    {
        var result = referenceGroupFactory.CreateGrouper(baseReference)
            .GenerateDataLines(baseReference);

        this._referenceMatchingStorage.Add(baseReference, result);

        return result;
    }

    private IList<List<Reference>> GetStorageResults(Reference baseReference)
    {
        // A linear scan lets referenceComparer, rather than Reference equality, decide whether two
        // references are the same key.
        var buildingResult = _referenceMatchingStorage.FirstOrDefault(x => referenceComparer.Equals(x.Key, baseReference));

        // FirstOrDefault yields a default pair, with null key and value, when nothing matches, and
        // that pair is read as a cache miss.
        if (buildingResult.Equals(new KeyValuePair<Reference, IList<List<Reference>>>()))
            return null;

        return buildingResult.Value;
    }

    public void Reset()
    {
        this._referenceMatchingStorage = new Dictionary<Reference, IList<List<Reference>>>();
    }
}
