/*
 * Models one alignment as a JSON-serialisable object holding alignment settings, curve geometry
 * and an optional general transform. It can be built from curve lists, from an Alignment, or by
 * parsing a string in GetFrom. After parsing, GetFrom converts units to feet, orders the curves,
 * merges lines into spirals and builds a baseline, in that order. Callers that need spirals as
 * line segments call TessellateSpiralsToLines and later CollectLinesToSpirals to restore them.
 */
#region

using System.Collections.Generic;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using Autodesk.Revit.DB;
using Newtonsoft.Json;

#endregion

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;

/// <summary>
/// Json.NET serialisation and deserialisation of this type both go through GroupingConverter.
/// </summary>
[JsonConverter(typeof(GroupingConverter))]
public class RootJson
{
    public RootJson(IList<JSONCurve> horizontalCurves, IList<JSONCurve> profileCurves)
    {
        Component = AecAlignmentData.GetStandart();
        CoreComponent = new CoreComponent(horizontalCurves, profileCurves);
        guid = System.Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Leaves every property null, so Component and CoreComponent must be filled before any other
    /// method is used.
    /// </summary>
    public RootJson()
    {
    }

    internal RootJson(Alignment alignment)
    {
        Component = AecAlignmentData.GetStandart();
        CoreComponent = new CoreComponent(alignment);
        guid = System.Guid.NewGuid().ToString();
    }

    [Group(JsonGroupType.String)]
    public string guid { get; set; }

    [Group(JsonGroupType.AECAlignmentData)]
    public AecAlignmentData Component { get; set; }

    [Group(JsonGroupType.Alignment)] 
    public CoreComponent CoreComponent { get; set; }
    
    [Group(JsonGroupType.GeneralTransform)]
    public EnvironmentTransform GeneralTransform { get; set; }

    public string GetJSON()
    {
        JsonSerializerSettings settings = new JsonSerializerSettings();
        // Null properties are left out, so a GeneralTransform that was never set does not appear
        // in the JSON.
        settings.NullValueHandling = NullValueHandling.Ignore;
        return JsonConvert.SerializeObject(this, settings);
    }

    private void DrawCurves(Document doc, List<Curve> curves)
    {
        foreach (Curve curve in curves)
        {
            DirectShape shape = DirectShape.CreateElement(doc,
                new ElementId(BuiltInCategory.OST_GenericModel));
            shape.SetShape(new List<GeometryObject> { curve });
        }
    }

    public void CollectLinesToSpirals()
    {
        CoreComponent.curveGeometry.horizontalGeometry.CollectLinesToSpirals();
    }

    public void TessellateSpiralsToLines()
    {
        CoreComponent.curveGeometry.horizontalGeometry.TessellateSpiralsToLines();
    }

    public static RootJson GetFrom(string jsonString)
    {
        // Blank input returns null instead of throwing, so callers must check the result.
        if (string.IsNullOrWhiteSpace(jsonString))
            return null;
        RootJson rootJson = JsonConvert.DeserializeObject<RootJson>(jsonString);
        // Units are converted first, so curve ordering, spiral merging and the baseline all work
        // on feet-based coordinates.
        rootJson.SetFeetUnits();
        rootJson.OrderCurves();
        rootJson.CollectLinesToSpirals();
        rootJson.CreateBaseLine();
        return rootJson;
    }

    private void CreateBaseLine()
    {
        CoreComponent.CreateBaseLine();
    }

    private void OrderCurves()
    {
        CoreComponent.OrderCurves();
    }

    public void Transform(Transform transform)
    {
        if (transform.IsIdentity)
            return;

        CoreComponent.TransformFromSharedToInternal(transform);
    }

    private void SetFeetUnits()
    {
        // For data stored in metres (scale 1), the factor is 1 / 0.3048 ≈ 3.2808, so every
        // coordinate is multiplied by about 3.28.
        SetScaleToMeter(0.3048);
    }

    private void SetScaleToMeter(double newScaleValue)
    {
        var factor = GetScaleFactor(newScaleValue);
        // A factor within 1e-5 of 1 means the data is already in feet, so neither the stored scale
        // nor the geometry changes.
        if (System.Math.Abs(factor - 1) < 1e-5)
            return;
        Component.CoordSysUnitScaleToMeter = newScaleValue;
        CoreComponent.Scale(factor);
    }

    private double GetScaleFactor(double newScaleValue)
    {
        return Component.CoordSysUnitScaleToMeter.Value / newScaleValue;
    }

    public XYZ Evaluate(double param)
    {
        return CoreComponent.curveGeometry.Evaluate(param);
    }

    public double GetStart()
    {
        // A negative profile start is clamped to 0; for example, -5 becomes 0.
        return System.Math.Max(0, CoreComponent.GetProfileStart());
    }

    public double GetEnd()
    {
        // For example, a plan length of 120 and a profile end of 130 give 120.
        return System.Math.Min(CoreComponent.GetPlanLength(), CoreComponent.GetProfileEnd());
    }

    public void SetGeneralTransform(Transform transform)
    {
        GeneralTransform = new EnvironmentTransform(transform);
    }

    public Transform GetGeneralTransform()
    {
        return GeneralTransform?.ToTransform();
    }
}

internal static class XYZExtension
{
    /// <summary>
    /// The Z coordinate is dropped.
    /// </summary>
    public static EnvJSONPoint ToEnvJSONPoint(this XYZ point)
    {
        return new EnvJSONPoint(point.X, point.Y);
    }
}
