/*
 * Keeps an in-memory journal of analysis records keyed by each record's UniqueId, loaded from and
 * saved back through an IAnalysisRecordsStore. InitFromDocument must run first: it remembers the
 * Revit document, keeps only records whose color-analysis element still resolves to a valid
 * element, and prunes legend entries whose elements are gone. The getters and setters then read
 * and rewrite entries in that dictionary. SaveToDocument repeats the pruning before writing the
 * filtered set back to the same document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.Misc;

internal sealed partial class AnalysisRecordsJournal : IAnalysisRecordsJournal
{
	private readonly IAnalysisRecordsStore _schemaRecordsFilter;

	/// <summary>
	/// Record UniqueId to record; null until InitFromDocument runs and again after
	/// InitFromCollectedDataStorageSchemas.
	/// </summary>
	private Dictionary<string, AnalysisRecord> _currentRecords;
	/// <summary>
	/// Document from the last InitFromDocument; every validity check resolves unique ids against
	/// it.
	/// </summary>
	private Document _document;

	public AnalysisRecordsJournal(IAnalysisRecordsStore schemaRecordsFilter)
	{
		_schemaRecordsFilter = schemaRecordsFilter;
	}
	
	/// <summary>
	/// A record is left out only when both its project name equals prefix and its edition date
	/// equals suffix; the result is a new list, empty when nothing qualifies.
	/// </summary>
	public IList<AnalysisRecord> FindRecords(string prefix, string suffix)
	{
		return _currentRecords
			.Where((KeyValuePair<string, AnalysisRecord> item) => 
				item.Value.ProjectNameInformation != prefix 
				|| item.Value.ProjectEditionDateInformation != suffix)
			.Select((KeyValuePair<string, AnalysisRecord> kvp) => kvp.Value)
			.ToList<AnalysisRecord>();
	}

	public void InitFromDocument(Document document)
	{
		_document = document;
		// Records whose color-analysis element no longer resolves are dropped before indexing;
		// ToDictionary throws ArgumentException if two remaining records share a UniqueId.
		_currentRecords = _schemaRecordsFilter.LoadRecords(document)
			.Where(IsValidMainElementInRecord)
			.ToDictionary(
				(AnalysisRecord record) => record.UniqueId,
				(AnalysisRecord record) => record);
		RemoveInvalidRangeLegendDataInRecords();
	}

	private void RemoveInvalidRangeLegendDataInRecords()
	{
		// Walks a snapshot list of keys rather than the dictionary itself, so writing entries back
		// with SetRangeLegendData does not disturb the enumeration.
		using (IEnumerator<string> enumerator = GetAllRecordsIds().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				string current = enumerator.Current;
				// For example, a record with three legend entries, one of whose elements was
				// deleted, keeps the other two in their original order.
				List<RangeLegendData> validRangeLegendData = (from item in GetRangeLegendData(current)
					where IsValidLegendElement(item)
					select item)
					.ToList<RangeLegendData>();
				SetRangeLegendData(current, validRangeLegendData);
			}
		}
	}

	private bool IsValidElement(Element element)
	{
		return element != null && element.IsValidObject;
	}

	private bool IsValidLegendElement(RangeLegendData item)
	{
		return IsValidElement(_document.GetElement(item.RangeLegendUniqueId));
	}

	private bool IsValidMainElementInRecord(AnalysisRecord record)
	{
		Element element = _document.GetElement(record.ColorAnalyseElementUniqueId);
		return element != null && element.IsValidObject;
	}

	public void SaveToDocument()
	{
		// Pruning first means legend entries whose elements vanished after InitFromDocument are
		// not written back.
		RemoveInvalidRangeLegendDataInRecords();
		// A record is saved only if it passes IsPersistableRecord and its main element still
		// resolves, so records whose main element was deleted since loading drop out of the stored
		// set.
		List<AnalysisRecord> schemaRecords = (from item in (from kvp in _currentRecords
				select kvp.Value).Where(IsPersistableRecord)
			where IsValidMainElementInRecord(item)
			select item)
			.ToList();
		
		_schemaRecordsFilter.SaveRecords(_document, schemaRecords);
	}

	public void InitFromCollectedDataStorageSchemas()
	{
		// After this, members that read _currentRecords throw NullReferenceException until
		// InitFromDocument runs again.
		_currentRecords = null;
	}

	public IList<ElementId> GetElementIds()
	{
		// Records whose element is gone are skipped, so the list can be shorter than the record
		// count.
		return _currentRecords
			.Select((KeyValuePair<string, AnalysisRecord> kvp) => kvp.Value)
			.Where(IsValidMainElementInRecord)
			.Select(record => _document.GetElement(record.ColorAnalyseElementUniqueId).Id)
			.ToList<ElementId>();
	}

	public void AddRecords(List<AnalysisRecord> addedRecords)
	{
		foreach (AnalysisRecord record in addedRecords)
		{
			// Dictionary.Add throws ArgumentException when a record's UniqueId is already present.
			_currentRecords.Add(record.UniqueId, record);
		}
	}

	public IList<string> GetAllRecordsIds()
	{
		return _currentRecords
			.Select((KeyValuePair<string, AnalysisRecord> kvp) => kvp.Key)
			.ToList<string>();
	}

	/// <summary>
	/// The argument is looked up as a record key; an unknown key gives 0.0 rather than an
	/// exception.
	/// </summary>
	public double GetArea(string mainElementId)
	{
		if (!_currentRecords.ContainsKey(mainElementId))
		{
			return 0.0;
		}
		return _currentRecords[mainElementId].MainElementArea;
	}

	public void RemoveSchemasByColorAnalysElementUniqueId(IList<string> colorAnalysElementIdToDelete)
	{
		_currentRecords = (from item in (from kvp in _currentRecords
				select kvp.Value)
			.Where(record => !colorAnalysElementIdToDelete.Contains(record.ColorAnalyseElementUniqueId))
				select item)
			.ToDictionary((AnalysisRecord record) => record.UniqueId,
				(AnalysisRecord record) => record);
	}

	public IList<string> GetRecordsBySchemaUniqueId(string uniqueId)
	{
		return _currentRecords
			.Where((KeyValuePair<string, AnalysisRecord> kvp) => kvp.Value.SchemaUniqueId == uniqueId)
			.Select((KeyValuePair<string, AnalysisRecord> kvp) => kvp.Key).ToList<string>();
	}

	public void RemoveRecords(IList<string> recordIdsToDelete)
	{
		// The hash set gives constant-time membership tests while the dictionary is rebuilt; ids
		// not present are ignored.
		HashSet<string> recordIdsHashSetToDelete = recordIdsToDelete.ToHashSet<string>();
		_currentRecords = _currentRecords
			.Select((KeyValuePair<string, AnalysisRecord> kvp) => kvp.Value)
			.Where((AnalysisRecord record) => !recordIdsHashSetToDelete.Contains(record.UniqueId))
			.ToDictionary((AnalysisRecord record) => record.UniqueId,
				(AnalysisRecord record) => record);
	}

	public AnalysType GetAnalysType(string recordId)
	{
		if (!_currentRecords.ContainsKey(recordId))
		{
			return AnalysType.Undefined;
		}
		return _currentRecords[recordId].AnalysType;
	}

	/// <summary>
	/// Like the other per-record getters, a missing key yields a neutral value instead of throwing.
	/// </summary>
	public string GetColorAnalysElementUniqueId(string recordId)
	{
		if (!_currentRecords.ContainsKey(recordId))
		{
			return string.Empty;
		}
		return _currentRecords[recordId].ColorAnalyseElementUniqueId;
	}

	public void SetColorAnalysUniqueId(string recordId, string colorAnalysUniqueId)
	{
		if (!_currentRecords.ContainsKey(recordId))
		{
			return;
		}
		// Writing the record back under its key keeps the change whether AnalysisRecord is a class
		// or a struct; unknown keys are ignored.
		AnalysisRecord analysisRecord = _currentRecords[recordId];
		analysisRecord.ColorAnalyseElementUniqueId = colorAnalysUniqueId;
		_currentRecords[recordId] = analysisRecord;
	}

	public void SetSchemaUniqueId(string key, string value)
	{
		if (!_currentRecords.ContainsKey(key))
		{
			return;
		}
		AnalysisRecord analysisRecord = _currentRecords[key];
		analysisRecord.SchemaUniqueId = value;
		_currentRecords[key] = analysisRecord;
	}

	public IList<RangeLegendData> GetRangeLegendData(string recordId)
	{
		if (!_currentRecords.ContainsKey(recordId))
		{
			return new List<RangeLegendData>();
		}
		// Returns a new list, so callers can edit it without touching the stored record until they
		// pass it to SetRangeLegendData.
		return _currentRecords[recordId].RangeLegendData.ToList<RangeLegendData>();
	}

	public void SetRangeLegendData(string recordId, List<RangeLegendData> rangeLegendData)
	{
		if (!_currentRecords.ContainsKey(recordId))
		{
			return;
		}
		AnalysisRecord analysisRecord = _currentRecords[recordId];
		analysisRecord.RangeLegendData = rangeLegendData.ToList<RangeLegendData>();
		_currentRecords[recordId] = analysisRecord;
	}

	public string GetRangeSchemaUniqueId(string recordId)
	{
		if (!_currentRecords.ContainsKey(recordId))
		{
			return string.Empty;
		}
		return _currentRecords[recordId].SchemaUniqueId;
	}

	public string GetRecordByColorAnalysUniqueId(string colorAnalysElementId)
	{
		// With no match, FirstOrDefault yields a default pair whose Key is null, so the result is
		// null rather than an empty string.
		return _currentRecords.FirstOrDefault((KeyValuePair<string, AnalysisRecord> kvp) =>
			kvp.Value.ColorAnalyseElementUniqueId == colorAnalysElementId).Key;
	}

	public string GetSourceElementUniqueId(string recordId)
	{
		if (!_currentRecords.ContainsKey(recordId))
		{
			return string.Empty;
		}
		return _currentRecords[recordId].ElementUniqueId;
	}

	public string GetSourceElementLinkInstanceUniqueId(string recordId)
	{
		if (!_currentRecords.ContainsKey(recordId))
		{
			return string.Empty;
		}
		return _currentRecords[recordId].LinkInstanceUniqueId;
	}

	public IList<string> CollectRecordIdsIsDeletedColorAnalysElement(Document doc)
	{
		// Reads records freshly from doc, checks them against the document from InitFromDocument,
		// and returns the color-analysis element ids of failing records, not record keys.
		return _schemaRecordsFilter.LoadRecords(doc)
			.Where(IsInvalidMainElementInRecord)
			.Select((AnalysisRecord record) => record.ColorAnalyseElementUniqueId)
			.ToList<string>();
	}

	public IList<AnalysisRecord> GetAllSavedRecords(Document doc)
	{
		return _schemaRecordsFilter.LoadRecords(doc);
	}

	public void SaveRecords(Document doc, IList<AnalysisRecord> records)
	{
		_schemaRecordsFilter.SaveRecords(doc, records);
	}

	private bool IsInvalidMainElementInRecord(AnalysisRecord record)
	{
		return !IsValidMainElementInRecord(record);
	}
}
