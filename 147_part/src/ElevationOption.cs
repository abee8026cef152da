/*
 * Describes one choice of reference elevation: the project base point, the survey point, the
 * internal origin, the relative origin or a Level. Each instance computes its name, value and
 * group label once, in its constructor, and keeps them read-only. The view model can then list,
 * group and offset elevations without reading the document again. Options whose value cannot be
 * read are marked invalid, and the view model drops them.
 */
using SnapSketchPlan.Common;
using System;
using SnapSketchPlan.Entities.MultilangManagerNS;
using SnapSketchPlan.IoC;
using Autodesk.Revit.DB;

internal sealed class ElevationOption
{
    /// <summary>
    /// Null only when the base point it is read from is absent from the document.
    /// </summary>
    private readonly double? _valueInLength;
    private readonly ElevationType _elType;
    private readonly string _name;
    private readonly ElevationMode _missedElevationType;
    private readonly string _elevationCategoryName;
    private readonly bool _isValid;
    private readonly ElementId _levelElementId = ElementId.InvalidElementId;


    /// <summary>
    /// _elType is assigned first because GetName and TryGetValue both switch on it. Passing Level
    /// here throws ArgumentOutOfRangeException from GetName before any value is read.
    /// </summary>
    public ElevationOption(Document doc, ElevationType elType)
    {
        _elType = elType;
        _name = GetName();
        _valueInLength = TryGetValue(doc);
        _missedElevationType = ElevationMode.SnapPoint;
        _elevationCategoryName = _missedElevationType.GetTypeName();
        _isValid = _valueInLength.HasValue;
    }

    /// <summary>
    /// A level always has a ProjectElevation, so options built this way are always valid and keep
    /// the level's id.
    /// </summary>
    public ElevationOption(Level lvl)
    {
        _elType = ElevationType.Level;
        _name = GetName(lvl);
        _valueInLength = lvl.ProjectElevation;
        _missedElevationType = ElevationMode.Level;
        _elevationCategoryName = _missedElevationType.GetTypeName();
        _levelElementId = lvl.Id;
        _isValid = _valueInLength.HasValue;
    }



    public ElevationType GetElevationType()
    {
        return _elType;
    }

    public string Name => _name;

    /// <summary>
    /// An invalid option reports 0 rather than null.
    /// </summary>
    public double GetElevationValue()
    {
        return _valueInLength ?? 0;
    }

    public ElevationMode GetKind()
    {
        return _missedElevationType;
    }

    public string GetGroupName()
    {
        return _elevationCategoryName;
    }

    public string CategoryName => _elevationCategoryName;

    public bool IsValid => _isValid;


    public ElementId GetElementId()
    {
        return _levelElementId;
    }

    #region Supporting

    /// <summary>
    /// Builds the label from the level name, a dash, and the elevation formatted in the document's
    /// length units through clOldConnector; a level named L1 becomes "L1 - " followed by that
    /// formatted value.
    /// </summary>
    private string GetName(Level lvl)
    {
        string name = lvl.Name;
        double z = lvl.ProjectElevation;

        var oldconn = new clOldConnector(lvl.Document);
        
        string zFormatted = oldconn.Format(lvl.Document.GetUnits(), InternalUnitType.Length, z);

        return name + " - " + zFormatted;

    }

    private double? TryGetValue(Document doc)
    {
        switch (GetElevationType())
        {
            case ElevationType.ProjectBasePoint:  return GetProjectBasePointValue(doc);
            case ElevationType.SurveyPoint:  return GetSurveyPointValue(doc);
            case ElevationType.InternalOrigin: return GetAbsoluteValue();
            case ElevationType.Relative: return GetAbsoluteValue();
            default:  throw new ArgumentOutOfRangeException(nameof(doc), GetElevationType(), null);
        }
    }

    /// <summary>
    /// Internal origin and relative options both use 0 as their elevation.
    /// </summary>
    private double GetAbsoluteValue()
    {
        return 0.0;
    }

    private static double? GetSurveyPointValue(Document doc)
    {
        var pt = BasePoint.GetSurveyPoint(doc);
        if (pt is null) return null;
        
        // Subtracts the survey point's elevation parameter from its Z position; with Z 10 and a
        // parameter of 4, the value is 6.
        var offset = pt.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble();
        double value = pt.Position.Z - offset;
        return value;
    }

    private static double? GetProjectBasePointValue(Document doc)
    {
        // A missing project base point gives null, which makes the option invalid.
        return BasePoint.GetProjectBasePoint(doc)?.Position.Z;
    }

    private string GetName()
    {
        var multilang = IoCContainer.ResolveMain<ILocalizationService>();

        switch (GetElevationType())
        {
            case ElevationType.ProjectBasePoint:  return multilang.Translate2(MultiLangKey.ElTypeProjectBasePoint);
            case ElevationType.SurveyPoint:  return multilang.Translate2(MultiLangKey.ElTypeSurveyPoint);
            case ElevationType.InternalOrigin: return multilang.Translate2(MultiLangKey.ElTypeInternalOrigin);
            case ElevationType.Relative: return multilang.Translate2(MultiLangKey.ElTypeRelativeToSurface);
            default:  throw new ArgumentOutOfRangeException();
        }
    }
    #endregion

}
