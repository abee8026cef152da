/*
 * Holds a list of analysis records and converts it to and from JSON with Json.NET, which reads and
 * writes it through the public Records property.
 */
using System.Collections.Generic;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using Newtonsoft.Json;

internal sealed class RecordsSnapshot
{
	private IList<AnalysisRecord> records;

	public RecordsSnapshot(IList<AnalysisRecord> records)
	{
        this.Records = records;
	}

	public IList<AnalysisRecord> Records
	{
		get { return records; }
		set { records = value; }
	}

	public string ToJson()
	{
		return JsonConvert.SerializeObject(this);
	}

	public static RecordsSnapshot FromJson(string json)
	{
		// Json.NET returns null when the text is the JSON literal null.
		return JsonConvert.DeserializeObject<RecordsSnapshot>(json);
	}
}
