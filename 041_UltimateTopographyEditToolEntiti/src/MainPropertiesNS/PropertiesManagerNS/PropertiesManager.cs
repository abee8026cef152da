/*
 * Keeps the toposolid properties for an editing session, along with a reference type derived from
 * the main toposolid type. Init stores the active document and must run before any method that
 * uses it. SetInitialProperties builds the properties either from a selected toposolid or from
 * document storage, then duplicates their type into a single-layer reference type. SaveProperties
 * swaps in new properties and rebuilds the reference type only when it is gone or the main type
 * has changed. Duplicating, restructuring and deleting types change the document, so Revit
 * requires these calls to run inside an open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ToposolidPropertiesStorageNS;

namespace UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;

internal class PropertiesManager : IPropertiesManager
{
    private const string DefaultToposolidTypeName = "ReferenceToposolidType";

    private readonly ITopoManager _topoManager;

    private readonly IToposolidPropertiesStorage _toposolidPropertiesStorage;

    private Document _doc;
    /// <summary>
    /// Null until SetInitialProperties or SaveProperties assigns it.
    /// </summary>
    private ToposolidPropertiesBase _properties;
    /// <summary>
    /// Id of the duplicated reference type, or InvalidElementId when there was no valid main type
    /// to copy.
    /// </summary>
    private ElementId _referenceTypeId;
    /// <summary>
    /// Main type id that the reference type was last duplicated from; IsRecreationNeeded compares
    /// against it to detect a type change.
    /// </summary>
    private ElementId _previousMainTypeId;

    public PropertiesManager(
        ITopoManager topoManager,
        IToposolidPropertiesStorage toposolidPropertiesStorage)
    {
        _topoManager = topoManager;
        _toposolidPropertiesStorage = toposolidPropertiesStorage;
    }

    public void Init(UIApplication uiApp)
    {
        _doc = uiApp.ActiveUIDocument.Document;
    }

    public void SetInitialProperties(ElementId elemId)
    {
        _properties = CreateProperties(elemId);
        // When no properties were created, InvalidElementId is passed, and the method returns it
        // without duplicating anything.
        _referenceTypeId = DuplicateExistingTypeForReferenceType(_properties?.TypeId ?? ElementId.InvalidElementId);
        _properties?.SetReferenceTypeId(_referenceTypeId);
    }

    /// <summary>
    /// Дублирует типа основного топосолида для типа референса
    /// </summary>
    private ElementId DuplicateExistingTypeForReferenceType(ElementId existingTypeId)
    {
        if (existingTypeId.Equals(ElementId.InvalidElementId))
            return ElementId.InvalidElementId;

        _previousMainTypeId = existingTypeId;

        var existingType = _doc.GetElement(existingTypeId) as ToposolidType;
        var topoType = DuplicateType(existingType);
        // Takes the material of the layer with the smallest LayerId, or InvalidElementId when the
        // structure has no layers.
        var topLayerId = topoType.GetCompoundStructure()
            .GetLayers()
            .OrderBy(s => s.LayerId)
            .FirstOrDefault()?.MaterialId ?? ElementId.InvalidElementId;
        // Replaces the copied layers with one Substrate layer of the thinnest allowed thickness,
        // so the reference type keeps only that one material.
        var newCompoundStructure = 
            CompoundStructure.CreateSingleLayerCompoundStructure(
                MaterialFunctionAssignment.Substrate,
                CompoundStructure.GetMinimumLayerThickness(),
                topLayerId);

        // -1 marks that no layer is variable.
        newCompoundStructure.VariableLayerIndex = -1;
        newCompoundStructure.EndCap = EndCapCondition.RegularCap;
        topoType.SetCompoundStructure(newCompoundStructure);
        return topoType.Id;
    }

    private ElementId GetExistingTypeId()
    {
        return new FilteredElementCollector(_doc)
            .OfClass(typeof(ToposolidType))
            .FirstElement().Id;
    }

    private ToposolidType DuplicateType(ToposolidType toposolidType)
    {
        var uniqueName = GetTypeName();
        return toposolidType.Duplicate(uniqueName) as ToposolidType;
    }

    private string GetTypeName()
    {
        var existingNames = new FilteredElementCollector(_doc)
            .OfClass(typeof(ToposolidType))
            .Select(s => s.Name)
            .ToList();

        // The suffixed name only decides between the plain suffix and numbered names. With
        // "ReferenceToposolidType_Designed" present, the candidates are "ReferenceToposolidType1_Designed"
        // up to "ReferenceToposolidType70_Designed", and the first one not taken is used.
        if (!existingNames.Any(x => x.Equals(DefaultToposolidTypeName + "_Designed")))
            return "ReferenceToposolidType_Designed";

        return Enumerable.Range(1, 70)
            .Select(s => "ReferenceToposolidType" + s.ToString() + "_Designed" )
            .FirstOrDefault(x => !existingNames.Any((string y) => y.Equals(x)));
    }
    

    private ToposolidPropertiesBase CreateProperties(ElementId elemId)
    {
        ToposolidPropertiesBase result = null;
        // For example, if a TopographySurface is selected, its properties come from storage and
        // only its phases are copied over.
        if (!IsElemValid(elemId) || !IsToposolid(elemId))
        {
            result = GetPropertiesFromDocument();
            SetPhasesFromInitialElement(result, elemId);
            return result;
        }

        return new ToposolidPropertiesBase(_doc.GetElement(elemId));
    }

    private void SetPhasesFromInitialElement(ToposolidPropertiesBase toposolidPropertiesBase, ElementId elemId)
    {
        if (_doc == null)
            return;

        // Phases are copied only from a TopographySurface; for any other element, the stored
        // phases are kept.
        if (_doc.GetElement(elemId) is not TopographySurface topo)
            return;

        toposolidPropertiesBase.PhaseCreated
            = topo.get_Parameter(BuiltInParameter.PHASE_CREATED).AsElementId();
        toposolidPropertiesBase.PhaseDemolished
            = topo.get_Parameter(BuiltInParameter.PHASE_DEMOLISHED).AsElementId();
    }

    private ToposolidPropertiesBase GetPropertiesFromDocument()
    {
        return _toposolidPropertiesStorage.Get(_doc);
    }

    private bool IsToposolid(ElementId elemId)
    {
        return _doc.GetElement(elemId) is Toposolid;
    }

    private bool IsElemValid(ElementId elemId)
    {
        // Rejects null, the invalid id, ids with no element, and elements that are no longer
        // valid.
        if (elemId is null || elemId.Equals(ElementId.InvalidElementId))
            return false;

        var elem = _doc.GetElement(elemId);

        if (elem is null)
            return false;

        return elem.IsValidObject;
    }

    

    public ToposolidPropertiesBase GetCurrentProperties()
    {
        return _properties;
    }

    public void SaveProperties(ToposolidPropertiesBase toposolidPropertiesBase)
    {
        _properties = toposolidPropertiesBase;

        CreateNewReferenceSurfaceType();

        _properties.SetReferenceTypeId(_referenceTypeId);
    }

    private void CreateNewReferenceSurfaceType()
    {
        // Returns early when nothing has changed, which keeps the existing reference type instead
        // of piling up duplicates.
        if (!IsRecreationNeeded())
            return;

        // The new type is duplicated before the old one is deleted. The assignment must come after
        // DeleteReferenceSurfaceType, because that method deletes whatever _referenceTypeId holds.
        var newReferenceTypeId = DuplicateExistingTypeForReferenceType(_properties.TypeId);
        DeleteReferenceSurfaceType();

        _referenceTypeId = newReferenceTypeId;

        // Passes the new reference type id to the topo manager so it uses the rebuilt type.
        _topoManager.SetTypeId(newReferenceTypeId);
    }

    private bool IsRecreationNeeded()
    {
        if (!IsElemValid(_referenceTypeId))
            return true;

        // For example, if the user switches the main type from A to B, B no longer equals the
        // stored A, so a new reference type is made from B.
        return !_properties.TypeId.Equals(_previousMainTypeId);
    }

    public ElementId GetReferenceSurfaceTypeId()
    {
        if (IsElemValid(_referenceTypeId))
            return _referenceTypeId;
        
         // Recreates the reference type on demand if it was deleted, and caches the new id.
         return _referenceTypeId = DuplicateExistingTypeForReferenceType(_properties.TypeId);
    }

    /// <summary>
    /// Passes the element to four setters on the current properties; level and offset are not among
    /// them.
    /// </summary>
    public void SetPropertiesExceptLevelAndOffset(Element elem)
    {
        _properties.SetType(elem);
        _properties.SetPhases(elem);
        _properties.SetMiscData(elem);
        _properties.SetCurveEdgeCondition(elem);
    }

    public void DeleteReferenceSurfaceType()
    {
        if (!IsElemValid(_referenceTypeId))
            return;

        // Deletes the reference type but leaves _referenceTypeId unchanged, so later validity
        // checks see it as missing.
        _doc.Delete(_referenceTypeId);
    }

    public void SavePropertiesToDocument()
    {
        // Writes the current properties through the same storage that GetPropertiesFromDocument
        // reads from.
        _toposolidPropertiesStorage.Save(_doc, _properties);
    }
}
