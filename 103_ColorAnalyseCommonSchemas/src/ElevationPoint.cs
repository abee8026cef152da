/*
 * Describes one elevation reference point, which is either a document base point or a level. The
 * base points are the project base point, the survey point and the internal origin. Each
 * constructor computes everything once into read-only fields: a localized or level-based name, the
 * elevation in Revit's internal length units, the origin kind, the unique id and, for levels, the
 * element id. A point is valid when its elevation could be read. GetElevation returns 0 for an
 * invalid point.
 */
using System;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Misc;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using CommonIoCContainer = ColorAnalyseCommonSchemas.IoCContainerNS.IoCContainer;
using Document = Autodesk.Revit.DB.Document;

internal sealed class ElevationPoint
{
    private readonly ElevationType m_ElevationType;
    private readonly string m_Name;
    private readonly ElevationOrigin m_OriginKind;
    private readonly bool m_IsValid;
    private readonly double? m_Elevation;
    private readonly string m_UniqueId;
    private readonly ElementId m_ElementId = ElementId.InvalidElementId;

    public ElevationPoint(Document doc, ElevationType elevationType)
    {
        m_ElevationType = elevationType;
        // The name is resolved first, so an unsupported elevation type throws
        // ArgumentOutOfRangeException before the document is read.
        m_Name = GetTypeName();
        m_Elevation = CalculateElevation(doc);
        m_OriginKind = ElevationOrigin.BasePoint;
        // A missing project base point or survey point leaves the elevation null, which makes the
        // point invalid.
        m_IsValid = m_Elevation.HasValue;
        m_UniqueId = GetPointUniqueId(doc);
    }

    public ElevationPoint(Level level)
    {
        m_ElevationType = ElevationType.Level;
        m_Name = GetLevelName(level);
        // ProjectElevation is a non-nullable double, so a level point is always valid.
        m_Elevation = level.ProjectElevation;
        m_OriginKind = ElevationOrigin.Level;
        m_ElementId = level.Id;
        m_IsValid = m_Elevation.HasValue;
        m_UniqueId = level.UniqueId;
    }

    /// <summary>
    /// The base points a document holds one of each; levels and relative surfaces come from
    /// elsewhere.
    /// </summary>
    public static bool IsSupported(ElevationType elevationType)
    {
        return elevationType == ElevationType.ProjectBasePoint
            || elevationType == ElevationType.SurveyPoint
            || elevationType == ElevationType.InternalOrigin;
    }

    public ElevationType GetElevationType()
    {
        return m_ElevationType;
    }

    public string Name => m_Name;

    public double GetElevation()
    {
        return m_Elevation.GetValueOrDefault();
    }

    public ElevationOrigin GetOriginKind()
    {
        return m_OriginKind;
    }

    public ElementId GetElementId()
    {
        return m_ElementId;
    }

    public bool IsValid => m_IsValid;

    public string GetUniqueId()
    {
        return m_UniqueId;
    }

    /// <summary>
    /// The internal origin has no element, so its unique id is empty; a missing base point gives
    /// null.
    /// </summary>
    private string GetPointUniqueId(Document doc)
    {
        switch (GetElevationType())
        {
            case ElevationType.ProjectBasePoint:
                return GetProjectBasePointUniqueId(doc);
            case ElevationType.SurveyPoint:
                return GetSurveyPointUniqueId(doc);
            case ElevationType.InternalOrigin:
                return string.Empty;
            default:
                throw new ArgumentOutOfRangeException("elevationType", GetElevationType(), null);
        }
    }

    private string GetSurveyPointUniqueId(Document doc)
    {
        return BasePoint.GetSurveyPoint(doc)?.UniqueId;
    }

    private string GetProjectBasePointUniqueId(Document doc)
    {
        return BasePoint.GetProjectBasePoint(doc)?.UniqueId;
    }

    private string GetLevelName(Level level)
    {
        var name = level.Name;
        var elevation = level.ProjectElevation;
        // The elevation is formatted with the document's length units and appended after a space,
        // so a level "L1" becomes "L1 " plus the formatted value.
        var formatted = new clOldConnector(level.Document).Format(level.Document.GetUnits(), InternalUnitType.Length, elevation);
        return name + " " + formatted;
    }

    private double? CalculateElevation(Document doc)
    {
        switch (GetElevationType())
        {
            case ElevationType.ProjectBasePoint:
                return GetProjectBasePointElevation(doc);
            case ElevationType.SurveyPoint:
                return GetSurveyPointElevation(doc);
            case ElevationType.InternalOrigin:
                return GetInternalOriginElevation();
            default:
                throw new ArgumentOutOfRangeException("elevationType", GetElevationType(), null);
        }
    }

    private double GetInternalOriginElevation()
    {
        // The internal origin is the coordinate origin, so its elevation is always 0.
        return 0d;
    }

    private static double? GetSurveyPointElevation(Document doc)
    {
        var surveyPoint = BasePoint.GetSurveyPoint(doc);
        if (surveyPoint == null)
        {
            return null;
        }

        // Subtracts the survey point's elevation parameter from its Z position; for example, Z =
        // 10 and a parameter of 3 give 7.
        return surveyPoint.Position.Z - surveyPoint.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble();
    }

    private static double? GetProjectBasePointElevation(Document doc)
    {
        return BasePoint.GetProjectBasePoint(doc)?.Position.Z;
    }

    private string GetTypeName()
    {
        var multilangProvider = CommonIoCContainer.ResolveMain<IMultilangProvider>();
        switch (GetElevationType())
        {
            case ElevationType.ProjectBasePoint:
                return multilangProvider.GetText(MultiLangKey.GroupProjectBasePoint);
            case ElevationType.SurveyPoint:
                return multilangProvider.GetText(MultiLangKey.GroupSurveyPoint);
            case ElevationType.InternalOrigin:
                return multilangProvider.GetText(MultiLangKey.GroupInternalOrigin);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
