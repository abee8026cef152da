/*
 * Caches, for each picked reference, the groups of connected references built by a factory chosen
 * for that reference. Lookup scans every cached entry with IReferenceComparer instead of the
 * dictionary's own key equality, so two different Reference objects that point to the same thing
 * share one entry. Init must run before the first lookup, because it alone creates the dictionary,
 * and calling it again clears the cache.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoriesFactoryNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.PreselectionSetManagerNS;

internal class PreselectionSetManager : IPreselectionSetManager
{
    private readonly IConnectedElementFactoriesFactory _connectedElementFactoriesFactory;
    private readonly IReferenceComparer _referenceComparer;

    /// <summary>
    /// Keyed by the first reference used for each set; a later match found by the comparer returns
    /// the value stored under that key.
    /// </summary>
    private Dictionary<Reference, IList<List<Reference>>> _dictionary;

    public PreselectionSetManager(IConnectedElementFactoriesFactory connectedElementFactoriesFactory,
        IReferenceComparer referenceComparer)
    {
        _connectedElementFactoriesFactory = connectedElementFactoriesFactory;
        _referenceComparer = referenceComparer;
    }

    public IList<List<Reference>> GetPrehighlightSet(Reference reference)
    {
        return GetSet(reference);
    }

    private IList<List<Reference>> GetSet(Reference reference)
    {
        var set = GetAlreadyCreatedSet(reference);
        if (set == null)
            set = CreteNewSet(reference);
        return set;
    }

    private IList<List<Reference>>? CreteNewSet(Reference reference)
    {
        IList<List<Reference>>? set;
        // The factory is picked per reference, so different kinds of element can group their
        // connected references differently.
        set = _connectedElementFactoriesFactory.GetFactory(reference).Create(reference);
        _dictionary.Add(reference, set);
        return set;
    }

    private IList<List<Reference>>? GetAlreadyCreatedSet(Reference reference)
    {
        // This is a linear scan, so lookup time grows with the number of cached references.
        var pair = _dictionary.FirstOrDefault(x => _referenceComparer.Compare(x.Key, reference));
        // FirstOrDefault yields the default pair, with null key and value, when nothing matches,
        // so equality with default marks a cache miss.
        if (pair.Equals(default(KeyValuePair<Reference, IList<List<Reference>>>)))
            return null;

        return pair.Value;
    }


    public void Init()
    {
        _dictionary = new Dictionary<Reference, IList<List<Reference>>>();
    }
}
