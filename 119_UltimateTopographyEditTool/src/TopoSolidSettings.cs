/*
 * Carries the settings used to create or update a toposolid: type, level, height offset, layer
 * count, comments, mark, phases, elevations and material choice. One constructor reads these from
 * an existing element, one derives defaults for a new solid of a given type, and one makes a blank
 * set that Clone fills field by field. The methods taking an Element write the stored values back
 * onto a Revit element. SetBasePoints recomputes the minimum point elevation and offset from point
 * geometry.
 */
using Autodesk.Revit.DB;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopoSolidSettings
{
    private readonly Document _document;
    private ElementId _typeId;
    private ElementId _levelId;
    private double _baseOffset;
    private int _layerCount;
    private string _comments;
    private string _mark;
    private ElementId _phaseCreatedId;
    private ElementId _phaseDemolishedId;
    private bool _isFlagged;
    private double _elevation;
    private double _minPointElevation;
    private ElementId _existingMaterialId;
    private TopographyMaterialType _kind;

    public TopoSolidSettings(Element element)
    {
        _document = element.Document;
        SetTypeId(GetTypeId(element));
        SetLevelId(element.LevelId);
        SetBaseOffset(GetHeightOffset(element));
        // A missing partition parameter and a stored 0 both fall back to 2 layers.
        SetLayerCount(element.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM)?.AsInteger() ?? 2);
        if (GetLayerCount() == 0)
        {
            SetLayerCount(2);
        }
        Comments = element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsString() ?? string.Empty;
        Mark = element.get_Parameter(BuiltInParameter.ALL_MODEL_MARK)?.AsString() ?? string.Empty;
        SetPhaseCreatedId(element.get_Parameter(BuiltInParameter.PHASE_CREATED)?.AsElementId() ?? ElementId.InvalidElementId);
        SetPhaseDemolishedId(element.get_Parameter(BuiltInParameter.PHASE_DEMOLISHED)?.AsElementId() ?? ElementId.InvalidElementId);
        // Depends on the level and base offset set above: the elevation is the level's project
        // elevation plus the offset.
        SetElevation(GetInitialElevation());
        SetMinPointElevation(0);
        SetFlagged(false);
        // Marks the material as coming from the source element, which makes SetMaterialElevation
        // ignore later elevation changes.
        SetKind(TopographyMaterialType.SourceElementMaterial);
    }

    public TopoSolidSettings(ElementType type)
    {
        _document = type.Document;
        SetTypeId(type.Id);
        // Uses the lowest level by project elevation, or creates one at elevation 0 when the
        // document has none. Creating a level changes the document, so an open transaction is
        // needed in that case.
        SetLevelId(CreateLevelIfNotExist(Document));
        SetBaseOffset(0);
        SetLayerCount(2);
        Comments = string.Empty;
        Mark = string.Empty;
        // The phase comes from the active graphical view, or is invalid if that view has no phase
        // parameter.
        SetPhaseCreatedId(GetActiveViewPhaseId(Document));
        SetPhaseDemolishedId(ElementId.InvalidElementId);
        SetElevation(GetInitialElevation());
        SetMinPointElevation(0);
        SetFlagged(false);
        SetKind(TopographyMaterialType.DefaultMaterial);
    }

    public TopoSolidSettings(Document document)
    {
        _document = document;
        SetTypeId(ElementId.InvalidElementId);
        SetLevelId(ElementId.InvalidElementId);
        SetBaseOffset(0);
        SetLayerCount(2);
        Comments = string.Empty;
        Mark = string.Empty;
        SetPhaseCreatedId(ElementId.InvalidElementId);
        SetPhaseDemolishedId(ElementId.InvalidElementId);
        // Elevation, minimum point elevation, existing material and kind keep their C# defaults
        // here; Clone overwrites all of them.
        SetFlagged(false);
    }

    public Document Document => _document;
    public ElementId GetTypeId2()
    {
        return _typeId;
    }
    public void SetTypeId(ElementId typeId)
    {
        _typeId = typeId;
    }
    public ElementId GetLevelId()
    {
        return _levelId;
    }
    public void SetLevelId(ElementId levelId)
    {
        _levelId = levelId;
    }
    public double BaseOffset()
    {
        return _baseOffset;
    }
    public void SetBaseOffset(double baseOffset)
    {
        _baseOffset = baseOffset;
    }
    public int GetLayerCount()
    {
        return _layerCount;
    }
    public void SetLayerCount(int layerCount)
    {
        _layerCount = layerCount;
    }
    public string Comments
    {
        get => _comments;
        set => _comments = value;
    }
    public string Mark
    {
        get => _mark;
        set => _mark = value;
    }
    public ElementId GetPhaseCreatedId()
    {
        return _phaseCreatedId;
    }
    public void SetPhaseCreatedId(ElementId phaseCreatedId)
    {
        _phaseCreatedId = phaseCreatedId;
    }
    public ElementId GetPhaseDemolishedId()
    {
        return _phaseDemolishedId;
    }
    public void SetPhaseDemolishedId(ElementId phaseDemolishedId)
    {
        _phaseDemolishedId = phaseDemolishedId;
    }
    public bool IsFlagged()
    {
        return _isFlagged;
    }
    public void SetFlagged(bool isFlagged)
    {
        _isFlagged = isFlagged;
    }
    public double GetElevation()
    {
        return _elevation;
    }
    public void SetElevation(double elevation)
    {
        _elevation = elevation;
    }
    public double GetMinPointElevation()
    {
        return _minPointElevation;
    }
    public void SetMinPointElevation(double minPointElevation)
    {
        _minPointElevation = minPointElevation;
    }
    public ElementId GetExistingMaterialId()
    {
        return _existingMaterialId;
    }
    private void SetExistingMaterialId(ElementId existingMaterialId)
    {
        _existingMaterialId = existingMaterialId;
    }
    public TopographyMaterialType GetKind()
    {
        return _kind;
    }
    public void SetKind(TopographyMaterialType kind)
    {
        _kind = kind;
    }
    private ElementId GetTypeId(Element element)
    {
        if (element is Toposolid topography)
        {
            return topography.GetTypeId();
        }
        // Elements that are not toposolids take the first toposolid type in the document, which is
        // InvalidElementId when there is none.
        return GetBaseTopographyTypeId();
    }
    private ElementId GetBaseTopographyTypeId()
    {
        return new FilteredElementCollector(Document)
            .OfClass(typeof(ToposolidType))
            .FirstElementId();
    }
    private double GetInitialElevation()
    {
        return GetLevelElevation() + BaseOffset();
    }
    private double GetHeightOffset(Element element)
    {
        return (element.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM)?.AsDouble() ?? 0);
    }
    public TopoSolidSettings Clone()
    {
        // Starts from the blank constructor, so no level lookup or level creation happens; every
        // field is then copied.
        TopoSolidSettings newSurface = new TopoSolidSettings(Document);
        newSurface.SetTypeId(GetTypeId2());
        newSurface.SetLevelId(GetLevelId());
        newSurface.SetLayerCount(GetLayerCount());
        newSurface.SetBaseOffset(BaseOffset());
        newSurface.Comments = Comments;
        newSurface.Mark = Mark;
        newSurface.SetPhaseCreatedId(GetPhaseCreatedId());
        newSurface.SetPhaseDemolishedId(GetPhaseDemolishedId());
        newSurface.SetMinPointElevation(GetMinPointElevation());
        newSurface.SetElevation(GetElevation());
        newSurface.SetFlagged(IsFlagged());
        newSurface.SetExistingMaterialId(GetExistingMaterialId());
        newSurface.SetKind(GetKind());
        return newSurface;
    }
    private ElementId GetActiveViewPhaseId(Document document)
    {
        View view = new UIDocument(document).ActiveGraphicalView;
        return view.get_Parameter(BuiltInParameter.VIEW_PHASE)?.AsElementId() ?? ElementId.InvalidElementId;
    }
    private ElementId CreateLevelIfNotExist(Document document)
    {
        return GetLevelFromDocument(document) ?? CreateLevel(document);
    }
    private ElementId CreateLevel(Document document)
    {
        return Level.Create(document, 0).Id;
    }
    private ElementId GetLevelFromDocument(Document document)
    {
        // Returns null when the document has no level, which lets CreateLevelIfNotExist fall
        // through to creating one.
        return new FilteredElementCollector(document)
             .OfClass(typeof(Level))
             .Cast<Level>()
             .OrderBy(r => r.ProjectElevation)
             .FirstOrDefault()?.Id;
    }
    internal TypePropertiesViewModel CreateBuilder()
    {
        return new TypePropertiesViewModel(Document, this);
    }
    private double GetMatirialElevationFromMinPoint(IList<XYZ> minPoints)
    {
        return GetMaterialElevationFromGeometry(minPoints);
    }
    private double GetMaterialElevationFromGeometry(IList<XYZ> minPoints)
    {
        // An empty list yields double.MaxValue instead of letting Min throw.
        if (!minPoints.Any())
        {
            return double.MaxValue;
        }
        return minPoints.Min(r => r.Z);
    }
    public void SetBasePoints(IList<XYZ> points)
    {
        // The lowest Z becomes the minimum point elevation, and the offset is measured from the
        // current level. For example, points at Z 12.5, 10 and 11 over a level at 4 give an offset
        // of 6.
        SetMinPointElevation(GetMatirialElevationFromMinPoint(points));
        SetBaseOffset(ComputeRelativeElevation(GetLevelId()));
    }
    public double ComputeRelativeElevation(ElementId levelId)
    {
        // Precondition: levelId must identify a Level in Document.
        return GetMinPointElevation() - (Document.GetElement(levelId) as Level).ProjectElevation;
    }
    private bool ToposolidTypeIsVariable(ToposolidType topographyType)
    {
        return topographyType.GetCompoundStructure().VariableLayerIndex > -1;
    }
    private double GetThiknessFromFirstLayer(ToposolidType type)
    {
        CompoundStructure structure = type.GetCompoundStructure();
        int layerIndex = structure.VariableLayerIndex;
        double thiknessOfFirstLayer = structure.GetLayerWidth(layerIndex);
        return GetElevation() - thiknessOfFirstLayer;
    }
    private double GetLevelElevation()
    {
        // Falls back to 0 when the level id does not resolve to a Level, as with the blank
        // settings' InvalidElementId.
        return (Document.GetElement(GetLevelId()) as Level)?.ProjectElevation ?? 0;
    }
    public void InitializeContainer(Element container)
    {
        if (container is null)
        {
            return;
        }
        container.get_Parameter(BuiltInParameter.LEVEL_PARAM)?
            .Set(GetLevelId());
        container.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM).Set(BaseOffset());
        // Regenerating makes the element's geometry reflect the new level and offset.
        container.Document.Regenerate();
    }
    public void SetTopographyType(Element element)
    {
        element.ChangeTypeId(GetTypeId2());
    }
    public void SetPhaseParameters(Element element)
    {
        // Each phase id passes through GetValidId before being written, and each parameter is
        // skipped if the element lacks it.
        element.get_Parameter(BuiltInParameter.PHASE_CREATED)?
            .Set(GetValidId(GetPhaseCreatedId()));
        element.get_Parameter(BuiltInParameter.PHASE_DEMOLISHED)?
            .Set(GetValidId(GetPhaseDemolishedId()));
    }
    private ElementId GetValidId(ElementId id)
    {
        // An id whose value is 0 is written as InvalidElementId; other ids pass through unchanged.
        if (id.Value == 0)
        {
            return ElementId.InvalidElementId;
        }
        return id;
    }
    public void SetCommentsAndMark(Element element)
    {
        // Comments and mark are written only where the element has those parameters; empty strings
        // are written as they are.
        element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.Set(Comments);
        element.get_Parameter(BuiltInParameter.ALL_MODEL_MARK)?.Set(Mark);
    }
    public void ApplyLayerCount(Element element)
    {
        // The layer count is written only to elements whose partition parameter exists and is
        // nonzero.
        if ((element.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM)?.AsInteger() ?? 0) == 0)
        {
            return;
        }
        element.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM)?
            .Set(GetLayerCount());
    }

    public double GetMaterialTopElevation()
    {
        // This is the same sum as the initial elevation: the level's project elevation (0 if
        // unresolved) plus the base offset.
        return GetLevelElevation() + BaseOffset();
    }

    public void AssignExistingMaterialId(ElementId elementId)
    {
        SetExistingMaterialId(elementId);            
    }

    public void SetMaterialElevation(double elevation)
    {
        // For source-element material, the elevation stays as set at construction or by
        // SetElevation; other kinds take the new value.
        if(GetKind().Equals(TopographyMaterialType.SourceElementMaterial))
        {
            return;
        }
        SetElevation(elevation);
    }
}
