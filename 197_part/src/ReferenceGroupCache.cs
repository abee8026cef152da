/*
 * Caches the line-reference groups produced for picked references. A lookup first scans the cache
 * with the injected comparer. On a miss, the factory's import handler computes the groups, and the
 * result is stored under the given reference. InitializeCache must run before the first lookup,
 * because the dictionary is created only there.
 */
#region Namespaces

using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;

#endregion

internal sealed class ReferenceGroupCache :
    ReferenceGroupProviderBase
{
    private readonly ReferenceProcessorFactory _importInstanceSelectionHandlerCreator;
    private readonly IReferenceComparer _referenceComparer;

    /// <summary>
    /// Keys are matched with the comparer by a linear scan, not by the dictionary's own hashing.
    /// </summary>
    private Dictionary<Autodesk.Revit.DB.Reference, IList<List<Autodesk.Revit.DB.Reference>>>
        _cachedLineReferenceListsDictionary;

    public ReferenceGroupCache(ReferenceProcessorFactory importInstanceSelectionHandlerCreator,
        IReferenceComparer referenceComparer)
    {
        _importInstanceSelectionHandlerCreator
            = importInstanceSelectionHandlerCreator;
        _referenceComparer = referenceComparer;
    }

    public IList<List<Autodesk.Revit.DB.Reference>> ResolveGroups(Autodesk.Revit.DB.Reference reference)
    {
        return GetCachedOrCalculatedReferences(reference);
    }

    private IList<List<Autodesk.Revit.DB.Reference>> GetCachedOrCalculatedReferences(Autodesk.Revit.DB.Reference reference)
    {
        return GetFromCache(reference) ?? CalculateAddedReferences(reference);
    }

    private IList<List<Autodesk.Revit.DB.Reference>> CalculateAddedReferences(Autodesk.Revit.DB.Reference reference)
    {
        var importObjectSelectionStrategy =
            _importInstanceSelectionHandlerCreator.GetImportInstanceSelectionHandler(reference);

        var references =
            importObjectSelectionStrategy.GetLineReferencesFromImportInstance(reference);

        // Add throws if this exact key is already stored. That can happen only when the comparer
        // considered it different from itself.
        _cachedLineReferenceListsDictionary.Add(reference, references);

        return references;
    }


    private IList<List<Autodesk.Revit.DB.Reference>> GetFromCache(Autodesk.Revit.DB.Reference reference)
    {
        // When no key matches, FirstOrDefault returns a default pair with a null key, which the
        // check below turns into null.
        var keyValuePair = _cachedLineReferenceListsDictionary
            .FirstOrDefault(element => _referenceComparer.AreReferencesAreEqual(element.Key, reference));

        if (keyValuePair.Equals(default(KeyValuePair<Autodesk.Revit.DB.Reference,
            IList<List<Autodesk.Revit.DB.Reference>>>)))
            return null;

        return keyValuePair.Value;
    }

    public void InitializeCache()
    {
        // Replaces the dictionary, which discards all cached groups.
        _cachedLineReferenceListsDictionary
             = new Dictionary<Autodesk.Revit.DB.Reference, IList<List<Autodesk.Revit.DB.Reference>>>();
    }
}
