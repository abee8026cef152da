/*
 * Captures an element's settings from one of three sources: a placed element, an element type, or
 * just a document. The settings are type, level, offset, an option value, comments, mark, created
 * and demolished phases, elevation and a measurement mode. The element source reads Revit
 * parameters, the type source uses document defaults, and the document source leaves ids invalid
 * and text empty.
 */
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ElementSettingsRecord
{
    private readonly Document document;
    private ElementId typeId;
    private ElementId levelId;
    private double offset;
    private int optionValue;
    private string comments;
    private string mark;
    private ElementId createdPhaseId;
    private ElementId demolishedPhaseId;
    private bool overridden;
    private double elevation;
    private double elevationOffset;
    private ElementId referenceId;
    private MeasurementMode mode;

    /// <summary>
    /// Missing parameters fall back to defaults through ?.: the option value becomes 2, comments
    /// and mark become empty strings, and both phase ids become InvalidElementId.
    /// </summary>
    public ElementSettingsRecord(Element element)
    {
        document = element.Document;
        SetTypeId(ResolveTypeId(element));
        SetLevelId(element.LevelId);
        SetOffset(ComputeOffset(element));
        SetOptionValue(element.get_Parameter((BuiltInParameter)(-1001603))?.AsInteger() ?? 2);
        // A stored 0 is treated like a missing value. A parameter holding 0 gives 2, one holding 1
        // keeps 1, and a missing parameter has already given 2.
        if (GetOptionValue() == 0)
        {
            SetOptionValue(2);
        }
        // AsString can return null even when the parameter exists, so ?? also covers an empty
        // parameter, and Comments is never null after this line.
        Comments = element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsString() ?? string.Empty;
        Mark = element.get_Parameter(BuiltInParameter.ALL_MODEL_MARK)?.AsString() ?? string.Empty;
        SetCreatedPhaseId(element.get_Parameter(BuiltInParameter.PHASE_CREATED)?.AsElementId() ?? ElementId.InvalidElementId);
        SetDemolishedPhaseId(element.get_Parameter(BuiltInParameter.PHASE_DEMOLISHED)?.AsElementId() ?? ElementId.InvalidElementId);
        SetElevation(ComputeElevation());
        SetElevationOffset(0d);
        SetOverridden(false);
        SetMeasurementMode(MeasurementMode.Instance);
    }

    /// <summary>
    /// document must be assigned first, because GetDefaultLevelId and GetDefaultPhaseId receive it
    /// through the Document property, which would return null before that assignment.
    /// </summary>
    public ElementSettingsRecord(ElementType elementType)
    {
        document = elementType.Document;
        SetTypeId(elementType.Id);
        SetLevelId(GetDefaultLevelId(Document));
        SetOffset(0d);
        SetOptionValue(2);
        Comments = string.Empty;
        Mark = string.Empty;
        SetCreatedPhaseId(GetDefaultPhaseId(Document));
        SetDemolishedPhaseId(ElementId.InvalidElementId);
        SetElevation(ComputeElevation());
        SetElevationOffset(0d);
        SetOverridden(false);
        SetMeasurementMode(MeasurementMode.Type);
    }

    /// <summary>
    /// Unlike the other two constructors, this one does not set elevation, elevation offset or
    /// measurement mode. Elevation and elevation offset stay 0, and mode keeps its enum default.
    /// </summary>
    public ElementSettingsRecord(Document doc)
    {
        document = doc;
        SetTypeId(ElementId.InvalidElementId);
        SetLevelId(ElementId.InvalidElementId);
        SetOffset(0d);
        SetOptionValue(2);
        Comments = string.Empty;
        Mark = string.Empty;
        SetCreatedPhaseId(ElementId.InvalidElementId);
        SetDemolishedPhaseId(ElementId.InvalidElementId);
        SetOverridden(false);
    }

    public Document Document
    {
        get { return document; }
    }

    public string Comments
    {
        get { return comments; }
        set { comments = value; }
    }

    public string Mark
    {
        get { return mark; }
        set { mark = value; }
    }
}
