/*
 * Caches, for each picked reference, the groups of connected references built by a factory chosen
 * for that reference. Lookups match keys through IReferenceComparer rather than reference
 * equality, so two distinct Reference objects pointing at the same element share one cached set.
 * Init must run before any lookup, because it creates the cache, and calling it again clears the
 * cache.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoriesFactoryNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.PreselectionSetManagerNS;

internal class PreselectionSetManager : IPreselectionSetManager
{
  private readonly IConnectedElementFactoriesFactory _connectedElementFactoriesFactory;
  private readonly IReferenceComparer _referenceComparer;
  private Dictionary<Reference, IList<List<Reference>>> _dictionary;

  public PreselectionSetManager(IConnectedElementFactoriesFactory connectedElementFactoriesFactory, IReferenceComparer referenceComparer)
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
    // The factory runs only on a cache miss, and its result is stored for later lookups.
    set ??= CreteNewSet(reference);
    return set;
  }

  private IList<List<Reference>> CreteNewSet(Reference reference)
  {
    var set = _connectedElementFactoriesFactory.GetFactory(reference).Create(reference);
    _dictionary.Add(reference, set);
    return set;
  }

  private IList<List<Reference>> GetAlreadyCreatedSet(Reference reference)
  {
    // This is a linear scan with the custom comparer, because Reference objects picked at
    // different times are not equal keys in the dictionary.
    var keyValue = _dictionary.FirstOrDefault(x =>
      _referenceComparer.Compare(x.Key, reference));
    // A miss yields the default pair, with a null key and a null value, which is reported as null
    // so that GetSet builds a new set.
    if (keyValue.Equals(default(KeyValuePair<Reference, IList<List<Reference>>>)))
      return null;
    return keyValue.Value;
  }

  public void Init()
  {
    _dictionary = new();
  }
}
