/*
 * Reads and adjusts the vertical position of a floor, roof or toposolid element that carries
 * sketch points and elevated points. ComputeOffset measures how far the lowest of these points
 * lies below the element's top, and UpdateElevation adds that distance to the element's
 * level-offset parameter. ApplyAlignment shifts all the points up or down by a configured offset,
 * plus the type thickness if that option is on. Toposolid handling depends on the static version
 * read by ReadRevitVersion, so that method must run first for toposolids to be recognised.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UltimateTopographyEditTool.StaticClasses.PublicAlignerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ElevationAdjuster
{
    private readonly Document document;

    private IList<XYZ> points;

    private IList<ElevatedPoint> segments;

    private readonly Element element;

    /// <summary>
    /// Caches the ComputeOffset result. It stays null until the first GetOffset call.
    /// </summary>
    private double? offset;

    /// <summary>
    /// Holds the host's major version. It stays 0 until ReadRevitVersion runs and becomes -1 if
    /// parsing fails, and both values turn off the toposolid branches.
    /// </summary>
    private static int Version;

    public ElevationAdjuster(Element a, IList<XYZ> i, IList<ElevatedPoint> x)
    {
        this.document = a?.Document;
        this.element = a;
        this.SetPoints(i);
        this.SetSegments(x);
    }

    public IList<XYZ> GetPoints() => this.points;

    private void SetPoints(IList<XYZ> a) => this.points = a;

    public IList<ElevatedPoint> GetSegments() => this.segments;

    private void SetSegments(IList<ElevatedPoint> a) => this.segments = a;

    public Element GetElement() => this.element;

    /// <summary>
    /// The offset is computed only once. Points shifted or changed later do not update the cached
    /// value.
    /// </summary>
    public double? GetOffset() => this.offset ?? (this.offset = this.ComputeOffset());

    private double? ComputeOffset()
    {
        if (!(this.document.GetElement(this.GetElement().GetTypeId()) is HostObjAttributes attributes))
            return new double?(0.0);
        // Without a variable-thickness layer in the type's compound structure, the offset stays 0.
        if (!(attributes.GetCompoundStructure().VariableLayerIndex > -1))
            return new double?(0.0);
        double topElevation = this.GetTopElevation();
        // 1E+12 is a sentinel that keeps an empty list from winning Math.Min. If both lists are
        // empty, the lowest value exceeds the top and the result is 0.
        double lowestSegment = !this.GetSegments().Any<ElevatedPoint>() ? 1E+12 : this.GetSegments().Min<ElevatedPoint>(segment => segment.GetPoint().Z);
        double lowestPoint = this.GetPoints().Any<XYZ>() ? this.GetPoints().Min<XYZ>(point => point.Z) : 1E+12;
        double lowest = Math.Min(lowestSegment, lowestPoint);
        // Only lowering is produced. With a top of 10 and a lowest point of 7.5 the result is
        // -2.5, while a lowest point of 12 gives 0.
        if (lowest > topElevation)
            return new double?(0.0);
        return new double?(lowest - topElevation);
    }

    public bool HasGeometry() => this.GetElement() != null && (this.GetPoints().Any<XYZ>() || this.GetSegments().Any<ElevatedPoint>());

    public static ElevationAdjuster CreateEmpty() => new ElevationAdjuster((Element)null, (IList<XYZ>)new List<XYZ>(), (IList<ElevatedPoint>)new List<ElevatedPoint>());

    public void ApplyAlignment(AlignSettings a)
    {
        double offsetHeight = this.GetAlignOffset(a);
        this.Shift(offsetHeight);
    }

    private void Shift(double a)
    {
        this.ShiftSegments(a);
        this.ShiftPoints(a);
    }

    private void ShiftPoints(double a)
    {
        // Revit XYZ values are immutable, so the points list is rebuilt from translated copies.
        // The segments, by contrast, are raised in place.
        Transform translation = Transform.CreateTranslation(XYZ.BasisZ * a);
        this.SetPoints((IList<XYZ>)this.GetPoints().Select<XYZ, XYZ>(new Func<XYZ, XYZ>(translation.OfPoint)).ToList<XYZ>());
    }

    private void ShiftSegments(double a)
    {
        foreach (ElevatedPoint segment in this.GetSegments())
            segment.Raise(a);
    }

    private double GetAlignOffset(AlignSettings a)
    {
        double num = a.Offset;
        // For example, an offset of 0.5 on a type 1.0 thick gives a shift of 1.5.
        if (a.AddHeightOffset)
            num += this.GetStructureWidth();
        return num;
    }

    private double GetStructureWidth()
    {
        return !(this.document.GetElement(this.GetElement().GetTypeId()) is HostObjAttributes attributes) ? 0.0 : attributes.GetCompoundStructure().GetWidth();
    }

    public void ApplyElevation(double a)
    {
        this.FilterSegments();
        this.AdjustSegments(a);
    }

    /// <summary>
    /// Null entries are dropped before AdjustSegments runs on the list.
    /// </summary>
    private void FilterSegments() => this.SetSegments((IList<ElevatedPoint>)this.GetSegments().Where<ElevatedPoint>(segment => segment != null).ToList<ElevatedPoint>());

    private double GetTopElevation()
    {
        double levelElevation = this.GetLevelElevation();
        double levelOffset = this.GetLevelOffset();
        // For roofs the top is the level elevation plus the offset. For other elements the type
        // width is subtracted, so a level of 10, an offset of 0.5 and a width of 1 give 9.5.
        if (this.GetElement() is RoofBase)
            return levelElevation + levelOffset;
        double width = this.GetTypeWidth();
        return levelElevation + levelOffset - width;
    }

    private double GetTypeWidth()
    {
        return !(this.document.GetElement(this.GetElement().GetTypeId()) is HostObjAttributes attributes) ? 0.0 : attributes.GetCompoundStructure().GetWidth();
    }

    private double GetLevelOffset()
    {
        // Toposolids are checked only from version 2024. Floors and roofs read their own
        // parameters, and any other element reads as 0.
        if (this.SupportsToposolid() && this.IsToposolid())
            return this.GetToposolidOffset();
        Element current = this.GetElement();
        if (current is Floor floor)
            return floor.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM)?.AsDouble() ?? 0.0;
        if (!(current is RoofBase))
            return 0.0;
        Parameter parameter = this.GetElement().get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM);
        return parameter == (Parameter)null ? 0.0 : parameter.AsDouble();
    }

    private double GetToposolidOffset() => this.GetElement().get_Parameter(BuiltInParameter.SLOPE_ARROW_LEVEL_OFFSET)?.AsDouble() ?? 0.0;

    private bool IsToposolid() => this.GetElement() is Toposolid;

    private bool SupportsToposolid() => ElevationAdjuster.Version >= 2024;

    /// <summary>
    /// This requires the element's LevelId to resolve to a Level, because the direct cast does not
    /// fall back.
    /// </summary>
    private double GetLevelElevation() => ((Level)this.document.GetElement(this.GetElement().LevelId)).ProjectElevation;

    public void UpdateElevation()
    {
        double levelOffset = this.GetLevelOffset();
        double? offsetValue = this.GetOffset();
        // The new offset is the current offset plus the computed distance, so 0.5 plus -2.5 sets
        // -2.0.
        double? newOffset = offsetValue.HasValue ? new double?(levelOffset + offsetValue.GetValueOrDefault()) : null;
        this.SetLevelOffset(newOffset.Value);
    }

    private void SetLevelOffset(double a)
    {
        // This follows the same branching as GetLevelOffset. Elements that are neither floors,
        // roofs nor toposolids are left unchanged.
        if (this.SupportsToposolid() && this.IsToposolid())
        {
            this.SetToposolidOffset(a);
        }
        else
        {
            Element current = this.GetElement();
            if (current is Floor)
            {
                this.GetElement().get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM)?.Set(a);
                return;
            }
            if (!(current is RoofBase))
                return;
            this.GetElement().get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM)?.Set(a);
        }
    }

    private void SetToposolidOffset(double a) => this.GetElement().get_Parameter(BuiltInParameter.SLOPE_ARROW_LEVEL_OFFSET)?.Set(a);

    public double GetTotalElevation()
    {
        double levelElevation = this.GetLevelElevation();
        double levelOffset = this.GetLevelOffset();
        // Roofs add the type width here, which is the reverse of GetTopElevation. A roof at level
        // 10 with offset 0 and width 1 gives 11.
        if (!(this.GetElement() is RoofBase))
            return levelElevation + levelOffset;
        double width = this.GetTypeWidth();
        return levelElevation + levelOffset + width;
    }

    public static void ReadRevitVersion(UIApplication a)
    {
        int result;
        // Parsing uses the invariant culture. An unreadable version string stores -1.
        ElevationAdjuster.Version = int.TryParse(a.Application.VersionNumber, NumberStyles.Any, (IFormatProvider)CultureInfo.InvariantCulture, out result) ? result : -1;
    }
}
