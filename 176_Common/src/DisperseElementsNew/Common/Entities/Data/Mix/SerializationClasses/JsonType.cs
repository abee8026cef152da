/*
 * Holds one family type entry of a mix for JSON: the type id as a string, its ratio values and its
 * no-overlap distance. Name and RatioPercentString are left out of JSON and are filled only by
 * Update, which resolves the id in a given document.
 */
using System;
using Autodesk.Revit.DB;
using Newtonsoft.Json;

namespace DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses;

public class JsonType
{
    private string typeId;

    private double ratioAmount;

    private double ratioPercent;

    private double noOverlap;

    private string name = string.Empty;

    private string ratioPercentString = string.Empty;

    public JsonType()
    {
    }

    public string TypeId
    {
        get => typeId;
        set => typeId = value;
    }

    public double RatioAmount
    {
        get => ratioAmount;
        set => ratioAmount = value;
    }

    public double RatioPercent
    {
        get => ratioPercent;
        set => ratioPercent = value;
    }

    public double NoOverlap
    {
        get => noOverlap;
        set => noOverlap = value;
    }

    [JsonIgnore]
    public string Name
    {
        get => name;
        set => name = value;
    }

    [JsonIgnore]
    public string RatioPercentString
    {
        get => ratioPercentString;
        set => ratioPercentString = value;
    }

    public void Update(Document doc)
    {
        // A blank or unparsable id, or an element that cannot be resolved, leaves Name and
        // RatioPercentString as they were, and exceptions are swallowed.
        try
        {
            if (string.IsNullOrWhiteSpace(typeId))
            {
                return;
            }

            if (!RevitExtensions.TryParseElementId(typeId, doc, out var elementId))
            {
                return;
            }

            var element = doc.GetElement(elementId);
            if (element?.IsValidObject != true)
            {
                return;
            }

            Name = element.Name;
            // RatioPercent is treated as a fraction: 0.1234 becomes 12.34 and is printed as
            // "12.34%". A comma from the current culture is replaced with a dot.
            var ratio =
                Math.Round(100.0 * RatioPercent, 2).ToString().Replace(',', '.') + "%";
            RatioPercentString = ratio;
        }
        catch (Exception)
        {
        }
    }
}
