using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ScatterOptions;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// How the tool keeps its settings: an entity of a schema with the fields "Type" and "Options" (one
/// "name=value" line per setting), on a scatter's group or assembly or on the document's project
/// information; and the host finder's copy, kept under the application's own schema.
/// </summary>
static partial class AppIdentity
{
    private const string TypeField = "Type";
    private const string OptionsField = "Options";
    private const string ScatterType = "LineScatter";

    /// <summary>
    /// The settings that the host finder keeps under the application's own schema (its copy of a
    /// scatter's settings); null when the element holds none.
    /// </summary>
    public static ArrayOptions FindClonedHost(Element x) => ReadOptions(x, ApplicationGuid);

    public static ArrayOptions FindClonedHost(Document x) => ReadOptions(x.ProjectInformation, ApplicationGuid);

    /// <summary>
    /// The settings kept on the element under the given schema; null when it holds none.
    /// </summary>
    public static ArrayOptions ReadOptions(Element x, Guid schemaGuid)
    {
        var schema = Schema.Lookup(schemaGuid);
        if (schema == null || x?.IsValidObject != true) return null;
        var entity = x.GetEntity(schema);
        if (!RevitElementHelper.IsEntityValid(entity) || schema.GetField(OptionsField) == null) return null;
        var values = entity.Get<string>(OptionsField).Split('\n')
            .Select(line => line.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2)
            .ToDictionary(pair => pair[0], pair => pair[1]);
        var document = x.Document;
        string Text(string key) => values.TryGetValue(key, out var value) ? value : null;
        double Number(string key, double fallback) => double.TryParse(Text(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : fallback;
        bool Flag(string key, bool fallback) => bool.TryParse(Text(key), out var value) ? value : fallback;
        Element Get(string key) => long.TryParse(Text(key), out var id) ? document.GetElement(new ElementId(id)) : null;

        var options = new ArrayOptions();
        options.KeepRelatedPosition = Flag(nameof(options.KeepRelatedPosition), options.KeepRelatedPosition);
        options.PlacementMethod = (ScatterMode)(int)Number(nameof(options.PlacementMethod), (int)options.PlacementMethod);
        options.DistanceBetweenItems = Number(nameof(options.DistanceBetweenItems), options.DistanceBetweenItems);
        options.FlipDirection = Flag(nameof(options.FlipDirection), options.FlipDirection);
        options.AdaptToPathLength = Flag(nameof(options.AdaptToPathLength), options.AdaptToPathLength);
        options.RotateCondition = (RotationMode)(int)Number(nameof(options.RotateCondition), (int)options.RotateCondition);
        options.AdditionalAngle = Number(nameof(options.AdditionalAngle), options.AdditionalAngle);
        options.Randomizing = (int)Number(nameof(options.Randomizing), options.Randomizing);
        options.OffsetFromLevel = Number(nameof(options.OffsetFromLevel), options.OffsetFromLevel);
        options.IsFindMyHost = Flag(nameof(options.IsFindMyHost), options.IsFindMyHost);
        options.CreateAssembly = Flag(nameof(options.CreateAssembly), options.CreateAssembly);
        options.SetItemCount((int)Number("ItemCount", options.GetItemCount()));
        options.SetAssemblyIndex((int)Number("AssemblyIndex", options.GetAssemblyIndex()));
        options.SetIsEnabled(Flag("IsEnabled", options.GetIsEnabled()));
        options.SetFamilySymbol(Get("FamilySymbol") as FamilySymbol);
        options.SetFamilyInstance(Get("FamilyInstance") as FamilyInstance);
        options.SetHostElement(Get("HostElement"));
        options.SetLevel(Get("Level") as Level);
        options.SetElementIds((Text("ElementIds") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(id => new ElementId(long.Parse(id, CultureInfo.InvariantCulture))).ToList());
        var curves = (Text("Path") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(ToCurve).ToList();
        options.SetPathCurveLoop(curves.Any() ? CurveLoop.Create(curves) : null);
        return options;
    }

    public static void WriteOptions(Element x, Guid schemaGuid, ArrayOptions y)
    {
        var schema = Schema.Lookup(schemaGuid);
        if (schema == null)
        {
            var builder = new SchemaBuilder(schemaGuid);
            builder.SetSchemaName("LineScatterSettings");
            builder.AddSimpleField(TypeField, typeof(string));
            builder.AddSimpleField(OptionsField, typeof(string));
            schema = builder.Finish();
        }
        string Id(Element element) => element?.IsValidObject == true ? element.Id.IntegerValue.ToString(CultureInfo.InvariantCulture) : "";
        string Number(double value) => value.ToString("R", CultureInfo.InvariantCulture);
        var values = new List<string>
        {
            nameof(y.KeepRelatedPosition) + "=" + y.KeepRelatedPosition,
            nameof(y.PlacementMethod) + "=" + (int)y.PlacementMethod,
            nameof(y.DistanceBetweenItems) + "=" + Number(y.DistanceBetweenItems),
            nameof(y.FlipDirection) + "=" + y.FlipDirection,
            nameof(y.AdaptToPathLength) + "=" + y.AdaptToPathLength,
            nameof(y.RotateCondition) + "=" + (int)y.RotateCondition,
            nameof(y.AdditionalAngle) + "=" + Number(y.AdditionalAngle),
            nameof(y.Randomizing) + "=" + y.Randomizing,
            nameof(y.OffsetFromLevel) + "=" + Number(y.OffsetFromLevel),
            nameof(y.IsFindMyHost) + "=" + y.IsFindMyHost,
            nameof(y.CreateAssembly) + "=" + y.CreateAssembly,
            "ItemCount=" + y.GetItemCount(),
            "AssemblyIndex=" + y.GetAssemblyIndex(),
            "IsEnabled=" + y.GetIsEnabled(),
            "FamilySymbol=" + Id(y.GetFamilySymbol()),
            "FamilyInstance=" + Id(y.GetFamilyInstance()),
            "HostElement=" + Id(y.GetHostElement()),
            "Level=" + Id(y.GetLevel()),
            "ElementIds=" + string.Join(",", (y.GetElementIds() ?? new List<ElementId>()).Select(id => id.IntegerValue)),
            "Path=" + string.Join(";", (y.GetPathCurveLoop() ?? new CurveLoop()).Select(FromCurve)),
        };
        var entity = new Entity(schema);
        entity.Set(TypeField, ScatterType);
        entity.Set(OptionsField, string.Join("\n", values));
        x.SetEntity(entity);
    }

    /// <summary>
    /// A line as its two end points, any other curve as its ends and its middle (an arc through them).
    /// </summary>
    private static string FromCurve(Curve curve)
    {
        var points = curve is Line
            ? new[] { curve.GetEndPoint(0), curve.GetEndPoint(1) }
            : new[] { curve.GetEndPoint(0), curve.GetEndPoint(1), curve.Evaluate(0.5, true) };
        return string.Join(" ", points.SelectMany(p => new[] { p.X, p.Y, p.Z }).Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
    }

    private static Curve ToCurve(string text)
    {
        var v = text.Split(' ').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        var start = new XYZ(v[0], v[1], v[2]);
        var end = new XYZ(v[3], v[4], v[5]);
        return v.Length == 6 ? Line.CreateBound(start, end) : Arc.Create(start, end, new XYZ(v[6], v[7], v[8]));
    }
}
