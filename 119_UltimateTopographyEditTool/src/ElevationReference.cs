/*
 * Holds one elevation datum that can serve as a reference. It is either a project-wide point
 * (project base point, survey point, internal origin or relative zero) computed from the document,
 * or a specific level. Each constructor sets every field once, and the getters only expose them.
 * When the datum's elevation cannot be read, the value stays null, IsValid is false and
 * GetElevationValue returns 0.
 */
using System;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ElevationReference
{
    private readonly ElevationType elevationType;
    private readonly string name;
    private readonly ReferenceKind referenceKind;
    /// <summary>
    /// Stays InvalidElementId for every non-level reference; only the Level constructor sets it.
    /// </summary>
    private readonly ElementId levelId = ElementId.InvalidElementId;
    private readonly bool isValid;
    private readonly double? elevation;

    public ElevationReference(Document document, ElevationType type)
    {
        elevationType = type;
        name = kzv();
        // CalculateElevation reads elevationType through GetElevationType, so elevationType must
        // be assigned before this call.
        elevation = CalculateElevation(document);
        referenceKind = ReferenceKind.Undefined;
        // False only when the needed base point or survey point is absent from the document.
        isValid = elevation.HasValue;
    }

    public ElevationReference(Level level)
    {
        elevationType = ElevationType.Level;
        name = BuildLevelName(level);
        elevation = level.ProjectElevation;
        referenceKind = ReferenceKind.Level;
        levelId = level.Id;
        // ProjectElevation is a non-nullable double, so a level reference is always valid.
        isValid = elevation.HasValue;
    }

    public ElevationType GetElevationType()
    {
        return elevationType;
    }

    public string Name => name;

    public double GetElevationValue()
    {
        return elevation.GetValueOrDefault();
    }

    public ReferenceKind GetReferenceKind()
    {
        return referenceKind;
    }

    public ElementId GetLevelId()
    {
        return levelId;
    }

    public bool IsValid => isValid;

    private string BuildLevelName(Level level)
    {
        string levelName = level.Name;
        double projectElevation = level.ProjectElevation;
        string elevationLabel = ServiceContainer.mks().GetElevationLabel(projectElevation, InternalUnitType.Length);
        return levelName + " (" + elevationLabel;
    }

    private double? CalculateElevation(Document document)
    {
        switch (GetElevationType())
        {
            case ElevationType.ProjectBasePoint:
                return GetProjectBasePointElevation(document);
            case ElevationType.SurveyPoint:
                return GetSurveyPointElevation(document);
            case ElevationType.InternalOrigin:
                // Internal origin and relative references both resolve to zero and differ only by
                // their ElevationType.
                return GetZeroElevation();
            case ElevationType.Relative:
                return GetZeroElevation();
            default:
                // ElevationType.Level is not listed, so passing it to the document constructor
                // ends here with an exception.
                throw new ArgumentOutOfRangeException("Elevation type", GetElevationType(), null);
        }
    }

    private double GetZeroElevation()
    {
        return 0d;
    }

    private static double? GetSurveyPointElevation(Document surveyData)
    {
        BasePoint singleOrDefaultGlobal = BasePoint.GetSurveyPoint(surveyData);

        if (singleOrDefaultGlobal == null)
        {
            return default;
        }

        double elevationAsProjParameter = singleOrDefaultGlobal
            .get_Parameter((BuiltInParameter)(-1150193)).AsDouble();

        // Subtracts a parameter value read from the survey point from its model Z; a missing point
        // has already returned null above.
        return singleOrDefaultGlobal.Position.Z - elevationAsProjParameter;
    }

    private static double? GetProjectBasePointElevation(Document projectData)
    {
        return BasePoint.GetProjectBasePoint(projectData) is BasePoint instance
            ? instance.Position.Z
            : (double?)null;
    }
}
