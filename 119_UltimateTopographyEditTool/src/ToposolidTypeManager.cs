/*
 * Keeps the settings for a toposolid edit together with a temporary ToposolidType. Initialize
 * stores the document. Load builds settings from the original toposolid or from defaults,
 * duplicates the settings' type into a temporary type with one layer of minimum thickness, and
 * sets the settings' edit type to it. SetTopoSettings and GetTemporaryTypeId replace the temporary
 * type when it no longer exists or when the settings name a different source type, and the old
 * type is deleted. Complete writes the settings back through the settings service, and duplicating
 * or deleting types needs an open transaction from the caller.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToposolidTypeManager : IElementEditor
{
    private readonly IProfileEditor    toposolidAdapterService;
    private readonly ISettingsStore2   toposolidService;
    private          Document          document;
    private          TopoSolidSettings topoSurface;
    /// <summary>
    /// Id of the temporary duplicated type; it is InvalidElementId when Load found no source type.
    /// </summary>
    private          ElementId         customPropertiesId;
    /// <summary>
    /// Source type that was last duplicated; NeedsNewTemporaryType compares against it to detect a
    /// changed type.
    /// </summary>
    private          ElementId         _originalTopoId;

    public ToposolidTypeManager(IProfileEditor _toposolidAdapterService, ISettingsStore2 _toposolidService)
    {
        toposolidAdapterService = _toposolidAdapterService;
        toposolidService        = _toposolidService;
    }

    public void Initialize(UIApplication _uiApplication)
    {
        document = _uiApplication.ActiveUIDocument.Document;
    }

    public void Load(ElementId _originalTopoId)
    {
        topoSurface        = GetOrCreateToposolidFrom(_originalTopoId);
        // With no settings or no type id, the temporary id becomes InvalidElementId and the edit
        // type is set to that.
        customPropertiesId = TransferData(topoSurface?.GetTypeId2() ?? ElementId.InvalidElementId);
        topoSurface?.SetEditTypeId(customPropertiesId);
    }

    private ElementId TransferData(ElementId _originalTopoId)
    {
        if (_originalTopoId.Equals(ElementId.InvalidElementId))
        {
            return ElementId.InvalidElementId;
        }

        // The parameter shadows the field, hence this; the field records which type the temporary
        // copy comes from.
        this._originalTopoId = _originalTopoId;
        ToposolidType originalToposolidType = document.GetElement(_originalTopoId) as ToposolidType;
        ToposolidType toposolidType         = TransferData(originalToposolidType);
        // The material of the layer with the lowest LayerId is kept, so with layers 0 and 1 the
        // material of layer 0 is used; with no layers the id is InvalidElementId.
        ElementId     elementId             = toposolidType.GetCompoundStructure().GetLayers().OrderBy(_p => _p.LayerId).FirstOrDefault()?.MaterialId
                                              ?? ElementId.InvalidElementId;
        // The duplicate is reduced to one structural layer of the minimum thickness Revit allows,
        // with no variable layer (index -1) and both ends capped.
        CompoundStructure newCompoundStructure =
            CompoundStructure.CreateSingleLayerCompoundStructure(MaterialFunctionAssignment.Structure,
                CompoundStructure.GetMinimumLayerThickness(), elementId);
        newCompoundStructure.VariableLayerIndex = -1;
        newCompoundStructure.EndCap             = EndCapCondition.BothEnded;
        toposolidType.SetCompoundStructure(newCompoundStructure);

        return toposolidType.Id;
    }

    private ToposolidType TransferData(ToposolidType _originalToposolidType)
    {
        string name          = ChangeName();
        Element duplicatedElement = _originalToposolidType.Duplicate(name);

        return duplicatedElement as ToposolidType;
    }

    private string ChangeName()
    {
        var names = new FilteredElementCollector(document).OfClass(typeof(ToposolidType)).Select(_p => _p.Name).ToList();
        // When no type is named 0000, the resolved default name is used. Otherwise the first
        // unused name from 0000 to 0099 is taken: with 0000 and 0001 present the result is 0002,
        // and with all hundred taken FirstOrDefault gives null.
        if (!names.Any(_p => _p.Equals("0000")))
        {
            return StringResolver.Lookup2(-1193610245);
        }

        return Enumerable.Range(0, 100).Select(_p => $"00{_p:00}").FirstOrDefault(_p => names.All(_name => !_name.Equals(_p)));
    }

    private TopoSolidSettings GetOrCreateToposolidFrom(ElementId _originalTopoId)
    {
        // Anything other than an existing valid Toposolid gets default settings, and phases are
        // copied when the id names a TopographySurface.
        if (!IsOriginalTopoExist(_originalTopoId) || !IsToposolid(_originalTopoId))
        {
            TopoSolidSettings settings = GetDefaultSettings();
            TransferPhases(settings, _originalTopoId);

            return settings;
        }

        return new TopoSolidSettings(document.GetElement(_originalTopoId));
    }

    private void TransferPhases(TopoSolidSettings _settings, ElementId _originalTopoId)
    {
        if (document == null)
        {
            return;
        }

        var topographySurface = document.GetElement(_originalTopoId) as TopographySurface;
        if (topographySurface == null)
        {
            return;
        }

        // Phases are copied as the element ids held in the surface's demolished and created phase
        // parameters.
        _settings.SetPhaseDemolished(topographySurface.get_Parameter(BuiltInParameter.PHASE_DEMOLISHED).AsElementId());
        _settings.SetPhaseCreated(topographySurface.get_Parameter(BuiltInParameter.PHASE_CREATED).AsElementId());
    }

    private TopoSolidSettings GetDefaultSettings()
    {
        return toposolidService.GetSettings(document);
    }

    private bool IsToposolid(ElementId _originalTopoId)
    {
        return document.GetElement(_originalTopoId) is Toposolid;
    }

    private bool IsOriginalTopoExist(ElementId _originalTopoId)
    {
        if (_originalTopoId == null)
        {
            return false;
        }

        if (_originalTopoId.Equals(ElementId.InvalidElementId))
        {
            return false;
        }

        // A null or invalid id counts as missing, and so does an element that cannot be found or
        // is no longer valid.
        return document.GetElement(_originalTopoId)?.IsValidObject ?? false;
    }

    public TopoSolidSettings GetTopoSettings()
    {
        return topoSurface;
    }

    public void SetTopoSettings(TopoSolidSettings _topoSurface)
    {
        topoSurface = _topoSurface;
        // The temporary type is renewed if needed before it is assigned, so the new settings do
        // not point at a deleted type.
        CreateTemporaryToposolid();
        topoSurface.SetEditTypeId(customPropertiesId);
    }

    private void CreateTemporaryToposolid()
    {
        if (!NeedsNewTemporaryType())
        {
            return;
        }

        ElementId originalTopoId = TransferData(topoSurface.GetTypeId2());
        // The new type is handed to the adapter service before the old temporary type is deleted.
        // customPropertiesId still holds the old id when DeleteTemporaryType runs, so these steps
        // must stay in this order.
        toposolidAdapterService.MoveTopographySurfaceState(originalTopoId);
        DeleteTemporaryType();
        customPropertiesId = originalTopoId;
    }

    private bool NeedsNewTemporaryType()
    {
        if (!IsOriginalTopoExist(customPropertiesId))
        {
            return true;
        }

        // An existing temporary type is kept only while the settings still name the type it was
        // copied from.
        return !topoSurface.GetTypeId2().Equals(_originalTopoId);
    }

    public ElementId GetTemporaryTypeId()
    {
        if (IsOriginalTopoExist(customPropertiesId))
        {
            return customPropertiesId;
        }

        // When the temporary type has been deleted, a new one is made from the settings' type, and
        // its id is stored and returned.
        return customPropertiesId = TransferData(topoSurface.GetTypeId2());
    }

    public void CopyFrom(Element _element)
    {
        topoSurface.SetLevelId(_element);
        topoSurface.SetPhaseDemolished(_element);
        topoSurface.SetPhaseCreated(_element);
        topoSurface.CopyRemainingParameters(_element);
    }

    public void DeleteTemporaryType()
    {
        if (!IsOriginalTopoExist(customPropertiesId))
        {
            return;
        }

        document.Delete(customPropertiesId);
    }

    public void Complete()
    {
        // Pushes the current settings, including the edit type id, to the settings service for
        // this document.
        toposolidService.SetSettings(document, topoSurface);
    }
}
