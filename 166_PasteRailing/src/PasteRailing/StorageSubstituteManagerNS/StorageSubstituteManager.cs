using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;
using ObsoleteStoragesManager.Model;

using PasteRailing.Storages.Obsolete;

using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace PasteRailing.StorageSubstituteManagerNS;

/// <summary>
/// Manages single or multiple classes, dealing with finding old Revit entities in model (like DataStorage in Walls) that were
/// introduced in specific plugin version, and substituting them with new Revit entities available via new plugin version.
/// </summary>
[ObsoleteStorageManager]
public class StorageSubstituteManager : IObsoleteStorageManager {
	/// <summary>
	/// Built once per manager. The list order is the order in which substitutions run.
	/// </summary>
	private readonly IList<IObsoleteStorage> _obsoleteStorages;

	public StorageSubstituteManager() {
		_obsoleteStorages = GetAllObsoleteStorages();
	}

	private IList<IObsoleteStorage> GetAllObsoleteStorages() {
		IList<IObsoleteStorage> list = new List<IObsoleteStorage> {
			new OptionsStorage(),
			new RailingIdentityStorage(),
			new RailingJournal()
		};
		return list;
	}

	/// <summary>
	/// True as soon as any obsolete storage reports data in the document. The remaining storages
	/// are not checked.
	/// </summary>
	public bool DoObsoleteStoragesExist(Document doc) {
		bool doStuff = _obsoleteStorages.Any(storage => storage.IsSubstitutionNeeded(doc));
		return doStuff;
	}

	/// <summary>
	/// Each storage decides on its own whether it has data to move. Storages without data are
	/// skipped.
	/// </summary>
	public void SubstituteObsoleteStoragesWithNewOnes(Document doc) {
		foreach(var storage in _obsoleteStorages) {
			bool subtituionNeeded = storage.IsSubstitutionNeeded(doc);
			if(!subtituionNeeded) {
				continue;
			}

			storage.SubstituteStorage(doc);
		}
	}

}
