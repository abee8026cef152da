/*
 * Wraps one Revit host element with the points to add and the vertex elevation changes planned for
 * it, and prepares both for alignment. SetSettings lifts every target by the configured offset,
 * optionally plus the type's compound-structure width. GetValidValues drops change entries that
 * don't move a vertex and filters the new points through the resolved R-tree comparer.
 * AdditionalOffset and AddAditionalOffset compare the lowest target with the lowest elevation the
 * element reaches from its level and lower the element's level offset by the shortfall. The static
 * version, set through SetVersion, decides whether toposolids use their own base offset parameter.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.StaticClasses.PublicAlignerNS;

namespace UltimateTopographyEditTool.Entities.PublicAlignerNS;

internal class AlignmentData
{
    private readonly Document _doc;
    /// <summary>
    /// Cache for AdditionalOffset; it stays null until the first call.
    /// </summary>
    private double? _additionalOffset;
    /// <summary>
    /// Shared by all instances; it stays 0 until SetVersion runs, and 0 counts as below 2024.
    /// </summary>
    private static int _version;

    public IList<XYZ> NewPoints { get; private set; }
    public IList<ChangeElevationData> ChangePointsData { get; private set; }
    public Element Element { get; }

    /// <summary>
    /// Computed on the first call and reused, so later changes to the lists or parameters do not
    /// update it.
    /// </summary>
    public double? AdditionalOffset()
        => _additionalOffset ??= CalculateAdditionalOffset();

    private double? CalculateAdditionalOffset()
    {
        var type = _doc.GetElement(Element.GetTypeId()) as HostObjAttributes;
        if (type is null)
            return 0;

        // A type whose compound structure has no variable layer (index -1) gets no extra offset.
        if (type.GetCompoundStructure().VariableLayerIndex <= -1)
            return 0;

        var levelElevation = GetMinPossibleElevation();

        // An empty list contributes nothing to the minimum.
        var minChange = ChangePointsData.Any() ? ChangePointsData.Min(s => s.NewElevation) : double.PositiveInfinity;
        var minPoints = NewPoints.Any() ? NewPoints.Min(s => s.Z) : double.PositiveInfinity;

        var minNew = Math.Min(minChange, minPoints);

        // Example: lowest reachable elevation 10 and lowest target 7 give -3. A target above 10,
        // or two empty lists (infinity), give 0.
        if (minNew > levelElevation)
            return 0;

        return minNew - levelElevation;
    }

    public AlignmentData(Element element, IList<XYZ> newPoints, IList<ChangeElevationData> changePointsData)
    {
        _doc = element?.Document;
        Element = element;
        NewPoints = newPoints;
        ChangePointsData = changePointsData;
    }
    public bool IsValid()
        => Element is not null && (NewPoints.Any() || ChangePointsData.Any());

    public static AlignmentData GetInvalid()
        => new AlignmentData(null, new List<XYZ>(), new List<ChangeElevationData>());

    public void SetSettings(AlignSettings alignSettings)
    {
        // Example: offset 0.5 with AddHeightOffset and a width of 1 moves every new point and
        // change elevation up by 1.5.
        var offset = GetOffset(alignSettings);
        SetOffset(offset);
    }

    private void SetOffset(double offset)
    {
        SetOffsetForChangeElevation(offset);
        SetOffsetForNewPoints(offset);
    }

    private void SetOffsetForNewPoints(double offset)
    {
        var translation = Transform.CreateTranslation(XYZ.BasisZ * offset);
        // Builds a new list of translated points rather than changing the old one.
        NewPoints = NewPoints.Select(translation.OfPoint).ToList();
    }

    private void SetOffsetForChangeElevation(double offset)
    {
        foreach (var data in ChangePointsData)
            data.SetOffset(offset);
    }

    private double GetOffset(AlignSettings alignSettings)
    {
        var offset = alignSettings.Offset;

        if (alignSettings.AddHeightOffset)
            offset += GetBaseThicknes();

        return offset;
    }

    private double GetBaseThicknes()
    {
        var type = _doc.GetElement(Element.GetTypeId()) as HostObjAttributes;

        if (type is null)
            return 0;

        return type.GetCompoundStructure().GetWidth();
    }

    public void GetValidValues(double tolerance)
    {
        // Change entries are filtered first, so dropped entries no longer take part in the
        // new-point comparison.
        SetValidChangeElevationValues();
        SetValidNewPointsData(tolerance);
    }

    private void SetValidNewPointsData(double tolerance)
    {
        var changeElevationPoints = ChangePointsData.Select(s => s.GetFinalPoint()).ToList();

        var rTree = IoCContainer.ResolveMain<IRTreeXYZComparer>();
        // The final change points come before the new points in the list handed to the comparer.
        var points = changeElevationPoints.Concat(NewPoints).ToList();

        var hashSet = rTree.InitialiseAndDistinct(points, tolerance).ToHashSet();

        // Only new points that also appear in the comparer's distinct result are kept; change
        // entries are left as they are.
        NewPoints = NewPoints.Where(x => hashSet.Contains(x)).ToList();
    }

    private void SetValidChangeElevationValues()
     => ChangePointsData = ChangePointsData.Where(x => x.IsElevationExist()).ToList();

    private double GetMinPossibleElevation()
    {
        var levelElevation = GetLevelElevation();
        var levelOffsetParameter = GetOffsetFromLevel();

        // Roofs use level plus offset as is, while other hosts subtract their structure width. For
        // example, level 10, offset 1 and width 0.5 give 10.5.
        if (Element is RoofBase)
            return levelElevation + levelOffsetParameter;

        var width = GetWidth();
        return levelElevation + levelOffsetParameter - width;
    }

    private double GetWidth()
    {
        var type = _doc.GetElement(Element.GetTypeId()) as HostObjAttributes;

        if (type == null)
            return 0;

        return type.GetCompoundStructure().GetWidth();
    }

    private double GetOffsetFromLevel()
    {
        // The toposolid parameter is used only when SetVersion recorded 2024 or later; otherwise a
        // toposolid falls to the default case below.
        if (IsVersion2024OrHigher() && IsToposolid())
            return GetOffsetFromToposolid();

        switch (Element)
        {
            case Floor:
            case RoofBase:
                {
                    var parameter = Element.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
                    if (parameter == null)
                        return 0;
                    return parameter.AsDouble();
                }
            // Every other element, walls included, reads the wall base offset; a missing parameter
            // counts as 0.
            default:
                {
                    var parameter = Element.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                    if (parameter == null)
                        return 0;
                    return parameter.AsDouble();
                }
        }      
    }

    private double GetOffsetFromToposolid()
    {
        var parameter = Element.get_Parameter(BuiltInParameter.TOPO_BASE_OFFSET);
        if (parameter == null)
            return 0;
        return parameter.AsDouble();
    }

    private bool IsToposolid()
        => Element is Toposolid;

    private bool IsVersion2024OrHigher()
        => _version >= 2024;

    private double GetLevelElevation()
        => (_doc.GetElement(Element.LevelId) as Level).ProjectElevation;

    public void AddAditionalOffset()
    {
        var offsetFromLevel = GetOffsetFromLevel();
        var additionalOffset = AdditionalOffset();
        // The new level offset is the current one plus the zero or negative additional offset. For
        // example, offset 1 with -3 gives -2.
        double? finalOffset = additionalOffset is null
                            ? null
                            : offsetFromLevel + additionalOffset.GetValueOrDefault();

        SetOffsetFromlevel(finalOffset.Value);
    }

    /// <summary>
    /// Chooses the parameter the same way GetOffsetFromLevel does; a missing parameter leaves the
    /// element unchanged.
    /// </summary>
    private void SetOffsetFromlevel(double finalOffset)
    {
        if (IsVersion2024OrHigher() && IsToposolid())
        {
            SetOffsetForToposolid(finalOffset);
            return;
        }

        switch (Element)
        {
            case Floor:
            case RoofBase:
                {
                    var parameter = Element.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
                    if (parameter == null)
                        break;

                    parameter.Set(finalOffset);
                    break;
                }
            default:
                {
                    var parameter = Element.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                    if (parameter == null)
                        break;

                    parameter.Set(finalOffset);
                    break;
                }
        }
    }

    private void SetOffsetForToposolid(double finalOffset)
    {
        var parameter = Element.get_Parameter(BuiltInParameter.TOPO_BASE_OFFSET);
        if (parameter == null)
            return;

        parameter.Set(finalOffset);
    }

    public double GetBaseElevation()
    {
        var levelElevation = GetLevelElevation();
        var levelOffsetParameter = GetOffsetFromLevel();

        // Non-roofs return level plus offset, and roofs add their width on top.
        if (!(Element is RoofBase))
            return levelElevation + levelOffsetParameter;

        var width = GetWidth();
        return levelElevation + levelOffsetParameter + width;
    }

    public static void SetVersion(UIApplication uiApp)
    {
        // A version string that does not parse as an integer stores -1, which keeps the toposolid
        // branch off.
        _version = int.TryParse(uiApp.Application.VersionNumber, NumberStyles.Integer, CultureInfo.InvariantCulture, out var res) ? res : -1;
    }
}
