/*
 * Holds the pick mode and round-trips it through Json.NET. The constructor parameter matches the
 * property name, so deserialization can rebuild the object through it. CreateSingle gives the
 * single-pick setting.
 */
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using System;
using Converters;
using Newtonsoft.Json;
using PickMode = Converters.SurfacePosition;

class SelectionTypeSettings
{
    public SelectionTypeSettings(PickMode selectionType)
    {
        SelectionType = selectionType;
    }
    public PickMode SelectionType { get; set; }
    public string ToJson()
    {
        return JsonConvert.SerializeObject(this);
    }
    public static SelectionTypeSettings FromJson(string serializedText)
    {
        return JsonConvert.DeserializeObject<SelectionTypeSettings>(serializedText);
    }
    public static SelectionTypeSettings CreateSingle()
    {
        return new SelectionTypeSettings(PickMode.Single);
    }
}
