/*
 * Reads a Revit toposolid's settings (type, level, offset, phases, mark, comments and the
 * curve-edge flag) into editable properties, or fills defaults from a type or a bare document, and
 * later writes them back onto an element. Elevations are derived from the level's project
 * elevation plus Offset, so LevelId must be set before BaseElevation or Offset is computed.
 * RecalculateMinElevationAndOffset turns a set of points into a new Offset relative to the stored
 * level. The Set* methods each push one group of values into element parameters, skipping any
 * parameter the element does not expose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS;

namespace UltimateTopographyEditTool.Entities.MainPropertiesNS;

/// <summary>
/// Mutable snapshot of toposolid settings, with no link back to the element it was read from.
/// </summary>
internal class ToposolidPropertiesBase
{
    public Document Document { get; }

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
    /// <summary>
    /// Changed only through SetReferenceTypeId or when Copy carries it over.
    /// </summary>
    public ElementId ReferenceTypeId { get; private set; }
    public StartCondition StartCondition { get; set; }

    /// <summary>
    /// Builds the snapshot from an existing element; any parameter the element lacks falls back to
    /// zero, an empty string or InvalidElementId.
    /// </summary>
    public ToposolidPropertiesBase(Element elem)
    {
        Document = elem.Document;
            
        LevelId = elem.LevelId;

        // Offset must be read before BaseElevation is computed at the end, because
        // GetBaseElevation adds it to the level elevation.
        Offset = GetHeightOffsetFromParameter(elem);
            
        // A non-toposolid element takes the first ToposolidType found in the document instead of
        // its own type.
        TypeId = GetTypeFromElem(elem);

        Parameter paramCurveEdgeCond = elem.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
        CurveEdgeCondition = paramCurveEdgeCond is null ? 0 : paramCurveEdgeCond.AsInteger();
        if (CurveEdgeCondition == 0)
            CurveEdgeCondition = 0;

        Parameter paramComments = elem.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
        Comments = paramComments?.AsString() ?? string.Empty;

        Parameter paramMark = elem.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
        Mark = paramMark?.AsString() ?? string.Empty;

        Parameter paramPhaseCreated = elem.get_Parameter(BuiltInParameter.PHASE_CREATED);
        PhaseCreated = paramPhaseCreated?.AsElementId() ?? ElementId.InvalidElementId;

        Parameter paramPhaseDemolished = elem.get_Parameter(BuiltInParameter.PHASE_DEMOLISHED);
        PhaseDemolished = paramPhaseDemolished?.AsElementId() ?? ElementId.InvalidElementId;
        StartCondition = StartCondition.FromAbsoluteOffset;
        // Runs after LevelId and Offset are assigned; for example, a level at 10.0 with an offset
        // of 2.5 gives 12.5.
        BaseElevation = GetBaseElevation();
        IsSucceed = true;
        MinPointElevation = 0;
    }

    private ElementId GetTypeFromElem(Element elem)
    {
        return elem is Toposolid toposolid ? toposolid.GetTypeId() : GetFirstToposolidTypeId();
    }

    private ElementId GetFirstToposolidTypeId()
    {
        // Returns whichever ToposolidType the collector yields first, with no ordering applied.
        return new FilteredElementCollector(Document)
            .OfClass(typeof(ToposolidType))
            .FirstElementId();
    }

    private double GetBaseElevation()
    {
        return GetLevelElevation() + Offset;
    }

    /// <summary>
    /// Yields 0 when the element has no such parameter, so the element then sits directly on its
    /// level.
    /// </summary>
    private double GetHeightOffsetFromParameter(Element elem)
    {
        Parameter paramHeightOffset = elem.get_Parameter(BuiltInParameter.MASS_STRUCTURAL_ELEVATION_AT_TOP);
        if (paramHeightOffset is null)
            return 0;
        return paramHeightOffset.AsDouble();
    }

    /// <summary>
    /// Defaults for placing a new toposolid of the given type: lowest level, the active view's
    /// phase, zero offset.
    /// </summary>
    public ToposolidPropertiesBase(ElementType elementType)
    {
        Document = elementType.Document;
        TypeId = elementType.Id;
        // May create a level at elevation 0 when the document has none, so this constructor
        // changes the model and needs an open transaction in that case.
        LevelId = GetLowlestLevelId(Document);
        PhaseCreated = GetViewPhase(Document);
        PhaseDemolished = ElementId.InvalidElementId;
        MinPointElevation = 0;
        Offset = 0;
        BaseElevation = GetBaseElevation();
        IsSucceed = true;
        CurveEdgeCondition = 0;
        StartCondition = StartCondition.FromAbsoluteOffset;
        Mark = string.Empty;
        Comments = string.Empty;
    }

    /// <summary>
    /// Bare instance used by Copy; BaseElevation, MinPointElevation and StartCondition keep their
    /// default values here.
    /// </summary>
    public ToposolidPropertiesBase(Document doc)
    {
        Document = doc;
        TypeId = ElementId.InvalidElementId;
        LevelId = ElementId.InvalidElementId;
        PhaseCreated = ElementId.InvalidElementId;
        PhaseDemolished = ElementId.InvalidElementId;
        Offset = 0;
        IsSucceed = true;
        CurveEdgeCondition = 0;
        Mark = string.Empty;
        Comments = string.Empty;
    }

    /// <summary>
    /// Copies every property into a new instance that shares the same Document.
    /// </summary>
    public ToposolidPropertiesBase Copy()
    {
        return new ToposolidPropertiesBase(Document)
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
    }
        
    /// <summary>
    /// Takes the phase shown in the active graphical view, or InvalidElementId when the view has no
    /// phase parameter.
    /// </summary>
    private ElementId GetViewPhase(Document doc)
    {
        UIDocument uidoc = new UIDocument(doc);
        View view = uidoc.ActiveGraphicalView;
        Parameter paramViewPhaseCreated = view.get_Parameter(BuiltInParameter.VIEW_PHASE);
            
        ElementId appId = paramViewPhaseCreated?.AsElementId();
            
        return appId ?? ElementId.InvalidElementId;
    }
    private ElementId GetLowlestLevelId(Document doc)
    {
        return GetCurrentLevelId(doc) ?? CreateNewLevelId(doc);
    }

    private ElementId CreateNewLevelId(Document doc)
    {
        return Level.Create(doc, 0).Id;
    }

    /// <summary>
    /// Picks the level with the smallest project elevation, or null when the document has no
    /// levels.
    /// </summary>
    private ElementId GetCurrentLevelId(Document doc)
    {
        return new FilteredElementCollector(doc)
            .OfClass(typeof(Level))
            .Cast<Level>()
            .OrderBy(x => x.ProjectElevation).FirstOrDefault()?.Id;
    }

    internal ToposolidProperties ToViewProperties()
    {
        return new ToposolidProperties(Document, this);
    }
        
    private double SetMinPointElevation(IList<XYZ> points)
    {
        return GetMinPointElevation(points);
    }
    private double GetMinPointElevation(IList<XYZ> points)
    {
        // An empty point list yields 10000.0; otherwise the smallest Z among the points.
        return !points.Any()
            ? 10000.0
            : points.Min(s => s.Z);
    }

    /// <summary>
    /// MinPointElevation must be updated first because CalculateOffset reads it.
    /// </summary>
    public void RecalculateMinElevationAndOffset(IList<XYZ> points)
    {
        MinPointElevation = SetMinPointElevation(points);
        Offset = CalculateOffset(LevelId);
    }
    /// <summary>
    /// Offset is the lowest point minus the level elevation; for example, a lowest Z of 3.0 over a
    /// level at 1.0 gives 2.0.
    /// </summary>
    public double CalculateOffset(ElementId levelId)
    {
        return MinPointElevation - (Document.GetElement(levelId) as Level).ProjectElevation;
    }
        
    private bool HasVariableLayer(ToposolidType type)
    {
        return type.GetCompoundStructure().VariableLayerIndex > -1;
    }

    private double CalculateMinPossiblePointElevation(ToposolidType toposolidType)
    {
        CompoundStructure compStructure = toposolidType.GetCompoundStructure();
        int vLayerIndex = compStructure.VariableLayerIndex;
        double width = compStructure.GetLayerWidth(vLayerIndex);
        return BaseElevation - width;
    }

    /// <summary>
    /// A missing or non-level LevelId counts as elevation 0.
    /// </summary>
    private double GetLevelElevation()
    {
        var level = Document.GetElement(LevelId) as Level;
        return level is null ? 0 : level.ProjectElevation;
    }
        
    /// <summary>
    /// Writes level and offset, then regenerates the document so the element reflects the new
    /// values before any later step reads it.
    /// </summary>
    public void SetLevelAndOffset(Element element)
    {
        if (element is null)
            return;

        Parameter paramLevel = element.get_Parameter(BuiltInParameter.LEVEL_PARAM);
        if (paramLevel is not null)
            paramLevel.Set(LevelId);
            
        Parameter paramHeightOffset = element.get_Parameter(BuiltInParameter.MASS_STRUCTURAL_ELEVATION_AT_TOP);
        paramHeightOffset.Set(Offset);
        element.Document.Regenerate();
    }

    public void SetType(Element elem)
    {
        elem.ChangeTypeId(TypeId);
    }

    /// <summary>
    /// Each stored phase passes through GetFinPhase first; a parameter the element lacks is
    /// skipped.
    /// </summary>
    public void SetPhases(Element elem)
    {
        Parameter paramCreationPhase = elem.get_Parameter(BuiltInParameter.PHASE_CREATED);
        if (paramCreationPhase is not null)
            paramCreationPhase.Set(GetFinPhase(PhaseCreated));

        Parameter paramDemoPhase = elem.get_Parameter(BuiltInParameter.PHASE_DEMOLISHED);
        if (paramDemoPhase is null)
            return;
        paramDemoPhase.Set(GetFinPhase(PhaseDemolished));
    }

    /// <summary>
    /// An id whose Value is 0 is written as InvalidElementId.
    /// </summary>
    private ElementId GetFinPhase(ElementId phaseCreated)
    {
        return phaseCreated.Value == 0 ? ElementId.InvalidElementId : phaseCreated;
    }

    /// <summary>
    /// Comments and mark are written independently, so a missing comments parameter does not stop
    /// the mark from being set.
    /// </summary>
    public void SetMiscData(Element elem)
    {
        Parameter paramComments = elem.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
        if (paramComments is not null)
            paramComments.Set(Comments);

        Parameter paramMark = elem.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
        if (paramMark is null)
            return;
        paramMark.Set(Mark);
    }

    /// <summary>
    /// A flag read as 0 leaves the element unchanged; a missing parameter also returns before
    /// anything is written.
    /// </summary>
    public void SetCurveEdgeCondition(Element elem)
    {
        Parameter paramHeightFlag = elem.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
        int heightFlag = paramHeightFlag is null ? 1 : paramHeightFlag.AsInteger();
        if (heightFlag == 0)
            return;

        Parameter paramCurveEdgeCond = elem.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
        if (paramCurveEdgeCond is null)
            return;
        paramCurveEdgeCond.Set(CurveEdgeCondition);
    }

    /// <summary>
    /// Same sum as GetBaseElevation, but uses the current LevelId and Offset rather than the value
    /// stored in BaseElevation.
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
    /// Ignored while StartCondition is FromAbsoluteOffset, so BaseElevation then keeps its
    /// level-plus-offset value.
    /// </summary>
    public void SetBaseElevation(double elevation)
    {
        if(StartCondition.Equals(StartCondition.FromAbsoluteOffset))
            return;
            
        BaseElevation = elevation;
    }
}
