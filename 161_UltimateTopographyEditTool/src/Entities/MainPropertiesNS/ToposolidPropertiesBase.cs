/*
 * Captures a toposolid's settings from an existing element, from an element type, or from a bare
 * document, and later writes them back onto an element through its parameters. The three
 * constructors fill the same properties from different sources, and the Set methods each push one
 * group of them (level and offset, type, phases, comments and mark, curve edge condition) onto a
 * target element. BaseElevation is derived from the level's project elevation plus Offset, so
 * Document, LevelId and Offset must be assigned before it is computed.
 * RecalculateMinElevationAndOffset rebuilds Offset from point heights relative to the current
 * level.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.MainPropertiesNS;

internal class ToposolidPropertiesBase
{
    /// <summary>
    /// Reads every value from the element and falls back to Unknown, an empty string or
    /// InvalidElementId when a parameter is missing.
    /// </summary>
    public ToposolidPropertiesBase(Element elem)
    {
        Document = elem.Document;
        Offset = GetHeightOffsetFromParameter(elem);
        LevelId = elem.LevelId;
        TypeId = GetTypeFromElem(elem);
        var curveEdgeConditionParameter = elem.get_Parameter(BuiltInParameter.TOPOSOLID_CURVE_EDGE_CONDITION);
        // A read value of zero is also mapped to Unknown, so zero and a missing parameter end up
        // the same.
        CurveEdgeCondition = curveEdgeConditionParameter?.AsInteger() ?? (int)UltimateTopographyEditTool.CurveEdgeCondition.Unknown;
        if (CurveEdgeCondition == default)
        {
            CurveEdgeCondition = (int)UltimateTopographyEditTool.CurveEdgeCondition.Unknown;
        }

        var commentsParam = elem.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
        Comments = commentsParam?.AsString() ?? string.Empty;

        var markParam = elem.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
        Mark = markParam?.AsString() ?? string.Empty;

        var phaseCreatedParam = elem.get_Parameter(BuiltInParameter.PHASE_CREATED);
        PhaseCreated = phaseCreatedParam?.AsElementId() ?? ElementId.InvalidElementId;

        var phaseDemolishedParam = elem.get_Parameter(BuiltInParameter.PHASE_DEMOLISHED);
        PhaseDemolished = phaseDemolishedParam?.AsElementId() ?? ElementId.InvalidElementId;

        IsSucceed = true;

        // Runs after Offset and LevelId are set; for example, a level at 10 and an offset of 2
        // give 12.
        BaseElevation = GetBaseElevation();
        StartCondition = StartCondition.UseSpecifiedElevation;
        MinPointElevation = default;
    }

    /// <summary>
    /// When the element is not a Toposolid, the first ToposolidType found in the document is used
    /// instead.
    /// </summary>
    private ElementId GetTypeFromElem(Element elem)
        => elem is Autodesk.Revit.DB.Toposolid toposolid
            ? toposolid.GetTypeId()
            : GetFirstToposolidTypeId();

    private ElementId GetFirstToposolidTypeId()
        => new FilteredElementCollector(Document)
            .OfClass(typeof(ToposolidType))
            .FirstElementId();

    private double GetBaseElevation() => GetLevelElevation() + Offset;

    private double GetHeightOffsetFromParameter(Element elem)
    {
        var offsetParam = elem.get_Parameter(BuiltInParameter.TOPOSOLID_LEVEL_OFFSET_PARAM);
        // A missing offset parameter yields 0.
        return offsetParam == null ? default : offsetParam.AsDouble();
    }

    /// <summary>
    /// Builds defaults for a new toposolid of this type: the lowest level, zero offset, and the
    /// active view's phase. If no level exists, one is created, which changes the document and so
    /// needs an open Revit transaction.
    /// </summary>
    public ToposolidPropertiesBase(ElementType elementType)
    {
        Document = elementType.Document;
        TypeId = elementType.Id;
        LevelId = GetLowlestLevelId(Document);
        Offset = default;
        CurveEdgeCondition = (int)UltimateTopographyEditTool.CurveEdgeCondition.Unknown;
        Comments = string.Empty;
        Mark = string.Empty;
        PhaseCreated = GetViewPhase(Document);
        PhaseDemolished = ElementId.InvalidElementId;
        BaseElevation = GetBaseElevation();
        StartCondition = StartCondition.UseSpecifiedElevation;
        IsSucceed = true;
        MinPointElevation = default;
    }

    /// <summary>
    /// Sets only the basic fields and leaves BaseElevation, MinPointElevation, StartCondition and
    /// ReferenceTypeId at their default values. Copy relies on this and then assigns every property
    /// in its initializer.
    /// </summary>
    public ToposolidPropertiesBase(Autodesk.Revit.DB.Document doc)
    {
        Document = doc;
        IsSucceed = true;
        Comments = string.Empty;
        LevelId = ElementId.InvalidElementId;
        PhaseDemolished = ElementId.InvalidElementId;
        PhaseCreated = ElementId.InvalidElementId;
        Offset = default;
        Mark = string.Empty;
        TypeId = ElementId.InvalidElementId;
        CurveEdgeCondition = (int)UltimateTopographyEditTool.CurveEdgeCondition.Unknown;
    }
    /// <summary>
    /// The initializer may assign ReferenceTypeId despite its private setter because it runs inside
    /// this class.
    /// </summary>
    public ToposolidPropertiesBase Copy()
        => new(Document)
        {
            TypeId = TypeId,
            LevelId = LevelId,
            CurveEdgeCondition = CurveEdgeCondition,
            Offset = Offset,
            Comments = Comments,
            Mark = Mark,
            PhaseCreated = PhaseCreated,
            PhaseDemolished = PhaseDemolished,
            MinPointElevation = MinPointElevation,
            BaseElevation = BaseElevation,
            IsSucceed = IsSucceed,
            ReferenceTypeId = ReferenceTypeId,
            StartCondition = StartCondition
        };

    /// <summary>
    /// Takes the phase from the active graphical view and returns InvalidElementId when that view
    /// has no phase parameter.
    /// </summary>
    private ElementId GetViewPhase(Autodesk.Revit.DB.Document doc)
    {
        var docUi = new UIDocument(doc);

        var parameter = docUi.ActiveGraphicalView
            .get_Parameter(BuiltInParameter.VIEW_PHASE_ID);

        var viewPhaseId = parameter?.AsElementId();
        return viewPhaseId ?? ElementId.InvalidElementId;
    }
    /// <summary>
    /// Picks the level with the lowest ProjectElevation and creates a level at elevation 0 only
    /// when the document has none.
    /// </summary>
    private ElementId GetLowlestLevelId(Autodesk.Revit.DB.Document doc)
    {
        var levelId = GetCurrentLevelId(doc);
        return levelId ?? CreateNewLevelId(doc);
    }

    private ElementId CreateNewLevelId(Autodesk.Revit.DB.Document doc) => Level.Create(doc, 0).Id;

    private ElementId? GetCurrentLevelId(Autodesk.Revit.DB.Document doc)
    {
        var levels = new FilteredElementCollector(doc)
            .OfClass(typeof(Level))
            .Cast<Level>();
        var lowestLevel = levels.OrderBy(x => x.ProjectElevation).FirstOrDefault();
        return lowestLevel?.Id;
    }

    internal UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.ToposolidProperties ToViewProperties() => new(Document, this);


    private double SetMinPointElevation(IList<Autodesk.Revit.DB.XYZ> points)
        => GetMinPointElevation(points);
    /// <summary>
    /// An empty list gives 0; Z values of 3, -1.5 and 2 give -1.5.
    /// </summary>
    private double GetMinPointElevation(IList<Autodesk.Revit.DB.XYZ> points) => points.Any()
        ? points.Min(s => s.Z)
        : 0;
    /// <summary>
    /// MinPointElevation must be set first because CalculateOffset reads it; for example, a minimum
    /// of -1.5 on a level at 1 makes Offset -2.5.
    /// </summary>
    public void RecalculateMinElevationAndOffset(IList<Autodesk.Revit.DB.XYZ> points)
    {
        MinPointElevation = SetMinPointElevation(points);

        Offset = CalculateOffset(LevelId);
    }
    public double CalculateOffset(ElementId levelId)
    {
        // The level id must resolve to a Level, otherwise the null-forgiving access throws
        // NullReferenceException.
        return MinPointElevation - (Document.GetElement(levelId) as Level)!.ProjectElevation;
    }

    private bool HasVariableLayer(ToposolidType type)
        => type.GetCompoundStructure().VariableLayerIndex > -1;

    private double CalculateMinPossiblePointElevation(ToposolidType toposolidType)
    {
        var comp = toposolidType.GetCompoundStructure();
        var i = comp.VariableLayerIndex;
        var layerWidth = comp.GetLayerWidth(i);

        return this.BaseElevation - layerWidth;
    }
    /// <summary>
    /// A missing level counts as elevation 0, so the result is then just Offset.
    /// </summary>
    private double GetLevelElevation()
        => (Document.GetElement(LevelId) as Level)?.ProjectElevation ?? 0;

    public ElementId TypeId { get; set; }
    public ElementId LevelId { get; set; }

    public double Offset { get; set; }

    public int CurveEdgeCondition { get; set; }
    public string Comments { get; set; }
    public string Mark { get; set; }
    public ElementId PhaseCreated { get; set; }
    public ElementId PhaseDemolished { get; set; }
    public bool IsSucceed { get; set; }
    public double BaseElevation { get; set; }
    public double MinPointElevation { get; set; }

    public Autodesk.Revit.DB.Document Document { get; }

    /// <summary>
    /// The level is written only when the parameter exists, while the offset parameter is written
    /// unchecked. Regenerate updates the model so later reads see the new level and offset.
    /// </summary>
    public void SetLevelAndOffset(Element element)
    {
        if (element is null)
        {
            return;
        }
        var levelParam = element.get_Parameter(BuiltInParameter.TOPOSOLID_LEVEL_PARAM);
        if (levelParam is not null)
        {
            levelParam.Set(LevelId);
        }
        element.get_Parameter(BuiltInParameter.TOPOSOLID_LEVEL_OFFSET_PARAM).Set(Offset);
        element.Document.Regenerate();
    }

    public ElementId ReferenceTypeId { get; private set; }
    public StartCondition StartCondition { get; set; }
    public void SetType(Element elem)
    {
        elem.ChangeTypeId(TypeId);
    }
    /// <summary>
    /// Each phase parameter is optional and is skipped when it is absent.
    /// </summary>
    public void SetPhases(Element elem)
    {
        var phaseCreatedParam = elem.get_Parameter(BuiltInParameter.PHASE_CREATED);
        if (phaseCreatedParam is not null)
        {
            phaseCreatedParam.Set(GetFinPhase(PhaseCreated));
        }
        var phaseDemolishedParam = elem.get_Parameter(BuiltInParameter.PHASE_DEMOLISHED);
        if (phaseDemolishedParam is null)
        {
            return;
        }
        phaseDemolishedParam.Set(GetFinPhase(PhaseDemolished));
    }

    /// <summary>
    /// An id whose value is zero is written as InvalidElementId.
    /// </summary>
    private ElementId GetFinPhase(ElementId phaseCreated)
    {
        if (phaseCreated.Value == default)
        {
            return ElementId.InvalidElementId;
        }
        return phaseCreated;
    }

    public void SetMiscData(Element elem)
    {
        var commentsParam = elem.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
        if (commentsParam is not null)
        {
            commentsParam.Set(Comments);
        }
        var markParam = elem.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
        if (markParam is null)
        {
            return;
        }
        markParam.Set(Mark);
    }

    /// <summary>
    /// Returns without writing when the element's current value is zero. The parameter is then
    /// fetched again and set to this object's CurveEdgeCondition.
    /// </summary>
    public void SetCurveEdgeCondition(Element elem)
    {
        var param = elem.get_Parameter(BuiltInParameter.TOPOSOLID_CURVE_EDGE_CONDITION);
        var value = param?.AsInteger() ?? (int)UltimateTopographyEditTool.CurveEdgeCondition.Unknown;
        if (value == default)
        {
            return;
        }
        var parameter = elem.get_Parameter(BuiltInParameter.TOPOSOLID_CURVE_EDGE_CONDITION);
        if (parameter is null)
        {
            return;
        }
        parameter.Set(CurveEdgeCondition);
    }

    /// <summary>
    /// Uses the same formula as BaseElevation but reads the current LevelId and Offset, so it
    /// reflects changes made after construction.
    /// </summary>
    public double GetCurrentElevation()
    {
        return GetLevelElevation() + Offset;
    }

    public void SetReferenceTypeId(ElementId elemId)
    {
        ReferenceTypeId = elemId;
    }

    /// <summary>
    /// Ignored unless StartCondition is UseSpecifiedElevation. The element and type constructors
    /// set that value, while the document constructor leaves the default.
    /// </summary>
    public void SetBaseElevation(double elevation)
    {
        if (!StartCondition.Equals(StartCondition.UseSpecifiedElevation))
        {
            return;
        }
        BaseElevation = elevation;
    }
}
