/*
 * Holds a list of range schema models that round-trips through JSON with Newtonsoft and can be
 * turned into EnvRangeSchema objects for a Revit document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using Newtonsoft.Json;

internal sealed class RangeSchemaList
{
    private IList<RangeSchemaModel> _schemes;

    public RangeSchemaList()
    {
        Schemas = new List<RangeSchemaModel>();
    }

    public RangeSchemaList(IList<RangeSchemaModel> schemas)
    {
        Schemas = schemas;
    }

    public IList<RangeSchemaModel> Schemas
    {
        get => _schemes;
        set => _schemes = value;
    }

    /// <summary>
    /// Only the public Schemas property is written; the private backing field is not serialized on
    /// its own.
    /// </summary>
    public string Serialize()
    {
        return JsonConvert.SerializeObject(this);
    }

    public static RangeSchemaList Deserialize(string value)
    {
        return JsonConvert.DeserializeObject<RangeSchemaList>(value);
    }

    /// <summary>
    /// Converts each model for the given document, keeping list order.
    /// </summary>
    public IList<EnvRangeSchema> GetRangeSchemas(Document document)
    {
        return Schemas.Select(x => x.ToEnvRangeSchema(document)).ToList();
    }
}
