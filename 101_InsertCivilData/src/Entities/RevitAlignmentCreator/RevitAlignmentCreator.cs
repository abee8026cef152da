/*
 * Creates, reads and updates Revit alignment elements from XML files or RootJson models, reaching
 * non-public Revit infrastructure members through reflection. An XML import first sets up document
 * units and the direct-shape creator, then loads the file and prepares the coordinate transformer.
 * Each alignment node found under roadway nodes then becomes an Alignment and then a RootJson.
 * Create and Update both turn spirals into lines, pack the JSON and the clamped start and end
 * stations into an internal data object, restore the spirals, and call a hidden static method.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using InsertCivilData.AlignmentManagerNS;
using InsertCivilData.Common;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using InsertCivilData.Entities.DirectShapeCreatorNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.Entities.UnitsConverter;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using Autodesk.Revit.DB;

#endregion

namespace InsertCivilData.Entities.RevitAlignmentCreator;

internal class RevitAlignmentCreator : IRevitAlignmentCreator
{
    /// <summary>
    /// Init sets up the units converter and direct-shape creator for each document, and
    /// InitCoordinateTransformer sets up the transformer for each file, so these objects carry
    /// state between calls.
    /// </summary>
    private readonly IXmlNodeValuesExtractor _xmlNodeValuesExtractor;
    private readonly IXmlCoordinateTransformer _coordinateTransformer;
    private readonly IUnitsConverter _unitsConverter;
    private readonly IDirectShapeCreator _directShapeCreator;

    public RevitAlignmentCreator(IXmlNodeValuesExtractor xmlNodeValuesExtractor,
        IXmlCoordinateTransformer coordinateTransformer, IUnitsConverter unitsConverter, IDirectShapeCreator directShapeCreator)
    {
        _xmlNodeValuesExtractor = xmlNodeValuesExtractor;
        _coordinateTransformer = coordinateTransformer;
        _unitsConverter = unitsConverter;
        _directShapeCreator = directShapeCreator;
    }

    /// <summary>
    /// Returns one id per alignment, in the order read; an alignment that fails contributes
    /// ElementId.InvalidElementId instead of being skipped.
    /// </summary>
    public IList<ElementId> CreateFromXML(Document doc, string path, AlignmentCreationOptions alignmentCreationOptions)
    {
        Init(doc);
        var alignments = GetAlignments(doc, path, alignmentCreationOptions);
        if (!alignments.Any())
            return new List<ElementId>();
        return alignments
            .Select(s => Create(doc, s))
            .ToList();
    }

    private IList<Alignment> GetAlignments(Document doc, string path, AlignmentCreationOptions alignmentCreationOptions)
    {
        // A blank path or a file that fails to load gives null, and the coordinate transformer is
        // then not initialised.
        var xmlDoc = GetXmlDoc(path);
        if (xmlDoc is null)
            return new List<Alignment>();
        InitCoordinateTransformer(doc, path, alignmentCreationOptions);
        var nodes = xmlDoc.DocumentElement?.ChildNodes;
        if (nodes == null)
            return new List<Alignment>();
        // Alignment nodes are gathered from inside the roadway nodes found among the root
        // element's children.
        return _xmlNodeValuesExtractor
            .GetChildNodesByName(nodes, Axml.RoadWayKey)
            .SelectMany(s => _xmlNodeValuesExtractor.GetChildNodesByName(s, Axml.AlignmentKey))
            .Select(s => new Alignment(s, string.Empty, true))
            .ToList();
    }

    private void Init(Document doc)
    {
        _unitsConverter.SetUnits(doc.GetUnits());
        _directShapeCreator.Init(doc);
    }

    /// <summary>
    /// Reads the file the same way as CreateFromXML but returns the models without creating any
    /// elements.
    /// </summary>
    public IList<RootJson> GetClasses(Document doc, string path, AlignmentCreationOptions alignmentCreationOptions)
    {
        Init(doc);
        var alignments = GetAlignments(doc, path, alignmentCreationOptions);
        if (!alignments.Any())
            return new List<RootJson>();
        return alignments
            .Select(s => new RootJson(s))
            .ToList();
    }

    public RootJson GetRootJson(Element element)
    {
        // Reads the JSON stored on an existing alignment element through a non-public static
        // method; a missing method or an empty result gives null.
        var alignSenceData = GetAlignmentsAssembly()
            .GetType("Autodesk.Revit.DB.Civil.AlignmentData");
        var methodInfo = alignSenceData.GetMethod("GetAlignSenceString", BindingFlags.Static | BindingFlags.NonPublic);
        var jsonString = methodInfo?.Invoke(null, new object[]{element}) as string ?? string.Empty;
        if (string.IsNullOrWhiteSpace(jsonString))
            return null;
        var rootJson = RootJson.GetFrom(jsonString);
        return rootJson;
    }

    private void InitCoordinateTransformer(Document doc, string path, AlignmentCreationOptions alignmentCreationOptions)
    {
        CoordinateSystem coordSys = GetCoordinateSystem(alignmentCreationOptions);
        _coordinateTransformer.Init(doc, coordSys, path);
    }

    private CoordinateSystem GetCoordinateSystem(AlignmentCreationOptions alignmentCreationOptions)
    {
        // Shared maps to ProjectInternal and ProjectInternal maps to Inversed; any other value
        // throws ArgumentOutOfRangeException.
        switch (alignmentCreationOptions.CoordinateSystem)
        {
            case AlignmentCoordinateSystem.Shared:
                return CoordinateSystem.ProjectInternal;
            case AlignmentCoordinateSystem.ProjectInternal:
                return CoordinateSystem.Inversed;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private XmlDocument GetXmlDoc(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return null;
        var xmlDoc = new XmlDocument();
        // Any load exception, such as a missing file or malformed XML, is swallowed and reported
        // as null.
        try
        {
            xmlDoc.Load(path);
            return xmlDoc;
        }
        catch
        {
            return null;
        }
    }

    private ElementId Create(Document doc, Alignment alignment)
    {
        var rootJson = new RootJson(alignment);

        return CreateAlignmentFromRootJson(doc, rootJson);
    }

    public ElementId CreateAlignmentFromRootJson(Document doc, RootJson rootJson)
    {
        try
        {
            // Spirals become line segments only for the serialised text; CollectLinesToSpirals
            // then puts the model back in spiral form for the caller.
            rootJson.TessellateSpiralsToLines();
            // The project location's total transform is stored so that it is serialised together
            // with the geometry.
            rootJson.SetGeneralTransform(doc.ActiveProjectLocation.GetTotalTransform());
            // GetStart and GetEnd clamp the station range to zero at the start and to the plan
            // length at the end.
            var data = CreateAlignmentData(rootJson.GetJSON(), rootJson.GetStart(), rootJson.GetEnd());
            rootJson.CollectLinesToSpirals();
            var method = typeof(Autodesk.Revit.DB.Infrastructure.Alignment).GetMethod("Create", BindingFlags.Static | BindingFlags.NonPublic);
            var element = (method?.Invoke(null, new object[] { doc, data })) as Autodesk.Revit.DB.Infrastructure.Alignment;
            // A missing Create method or a result that is not an Alignment gives InvalidElementId,
            // as does any exception caught below.
            return element?.Element.Id ?? ElementId.InvalidElementId;
        }
        catch
        {
            return ElementId.InvalidElementId;
        }
    }

    private void DrawCurves(Document doc, List<Curve> curves)
    {
        DirectShape shape = DirectShape.CreateElement(doc,
            new ElementId(BuiltInCategory.OST_GenericModel));
        shape.SetShape(curves.Cast<GeometryObject>().ToList());
    }

    public void Update(Document doc, RootJson rootJson)
    {
        // Uses the same tessellate, serialise and restore steps as creation, but does not reset
        // GeneralTransform and does not catch exceptions.
        rootJson.TessellateSpiralsToLines();
        var data = CreateAlignmentData(rootJson.GetJSON(), rootJson.GetStart(), rootJson.GetEnd());
        rootJson.CollectLinesToSpirals();
        var method = GetUpdateAlignmentMethod();
        // If the Update method cannot be found, nothing is changed and no error is reported.
        if (method is null)
            return;
        method?.Invoke(null, new object[] { doc, data });
    }

    public string GetGuid(Document doc, ElementId id)
    {
        var alignSenceData = GetAlignmentsAssembly()
            .GetType("Autodesk.Revit.DB.Civil.AlignmentData");
        // Returns null when the method is missing or its result is not a string.
        var methodInfo = alignSenceData.GetMethod("GetGuid", BindingFlags.Static | BindingFlags.NonPublic);
        var jsonString =
            methodInfo?.Invoke(null, new object[] { doc.GetElement(id) }) as string;
        return jsonString;
    }


    private MethodInfo GetUpdateAlignmentMethod()
    {
        return typeof(Autodesk.Revit.DB.Infrastructure.Alignment).GetMethod("Update", BindingFlags.Static | BindingFlags.NonPublic);
    }

    private static void SetProjectPositionAndSurveyPoint(Document document, string alignmentSource)
    {
        // The start point read from the serialised source is passed as the origin argument of the
        // hidden setter.
        var origin = GetAlignmentStart(alignmentSource);
        var m_surveyPointSetter = GetInfrastructureUtilities().GetMethod("SetProjectPositionAndSurveyPoint",
            BindingFlags.Static | BindingFlags.NonPublic);
        m_surveyPointSetter?.Invoke(
            null, new object[]
            {
                document, origin
            });
    }

    private static object CreateAlignmentData(string alignmentSource, double start, double end)
    {
        var alignmentData = GetAlignmentsAssembly()
            .GetType("Autodesk.Revit.DB.Civil.AlignmentData");
        // Each property is set by reflection, and the null-conditional SetValue leaves any
        // property that cannot be found unset without an error.
        object data = Activator.CreateInstance(alignmentData);
        alignmentData.GetProperty("AlignSenceString", BindingFlags.Instance | BindingFlags.NonPublic)
            ?.SetValue(data, alignmentSource);
        alignmentData.GetProperty("Start", BindingFlags.Instance | BindingFlags.NonPublic)
            ?.SetValue(data, start);
        alignmentData.GetProperty("End", BindingFlags.Instance | BindingFlags.NonPublic)
            ?.SetValue(data, end);
        return data;
    }

    private static double GetAlignmentLength(string alignmentSource)
    {
        var method = GetInfrastructureUtilities().GetMethod("GetAlignmentLength",
            BindingFlags.Static | BindingFlags.NonPublic);
        var length = method?.Invoke(null, new object[] { alignmentSource });
        // A missing method or a null result is reported as length 0.
        if (length == null)
            return 0;

        return (double)length;
    }

    private static XYZ GetAlignmentStart(string alignmentSource)
    {
        var method = GetInfrastructureUtilities().GetMethod("GetAlignmentStart",
            BindingFlags.Static | BindingFlags.NonPublic);
        var point = method?.Invoke(null, new object[] { alignmentSource });

        // Returns null when the method is missing or the result is not an XYZ.
        return point as XYZ;
    }

    private static Type GetInfrastructureUtilities()
    {
        return GetAlignmentsAssembly().GetType("Autodesk.Revit.DB.Infrastructure.InfrastructureUtilities");
    }

    private static Assembly GetAlignmentsAssembly()
    {
        // The public Alignment type is used only to locate the assembly that holds the non-public
        // infrastructure types.
        return typeof(Autodesk.Revit.DB.Infrastructure.Alignment).Assembly;
    }

    private string GetJsonFromResource()
    {
        using var stream = Assembly
            .GetExecutingAssembly()
            .GetManifestResourceStream("RevitAlignmentCreator.Entities.RevitAlignmentCreator.JsonFiles.k-k-0.json");
        // A missing embedded resource gives null instead of an exception.
        if (stream is null)
            return null;
        using var reader = new StreamReader(stream);
        return reader.ReadToEnd();
    }
}
