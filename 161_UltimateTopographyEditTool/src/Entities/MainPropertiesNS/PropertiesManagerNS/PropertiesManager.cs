/*
 * Keeps the toposolid properties for one editing session in a Revit document and maintains a
 * separate reference toposolid type derived from the main type. SetInitialProperties builds the
 * properties either from a chosen Toposolid or from values stored in the document. It then
 * duplicates the main type into a reference type with one structure layer of minimum thickness.
 * Init must run first, because every document call uses the document it captures. SaveProperties
 * replaces the properties and recreates the reference type only when the main type changed or the
 * old reference type is gone, then passes the new id to the topo manager.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ToposolidPropertiesStorageNS;
using BuiltInParameter = Autodesk.Revit.DB.BuiltInParameter;

namespace UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS
{
    internal class PropertiesManager : IPropertiesManager
    {
        private readonly ITopoManager _topoManager;
        private readonly IToposolidPropertiesStorage _toposolidPropertiesStorage;
        private Document _doc;
        private ToposolidPropertiesBase _properties;
        private ElementId _referenceTypeId;
        private ElementId _previousMainTypeId;
        private const string DefaultToposolidTypeName = "ReferenceToposolidType";

        public PropertiesManager(ITopoManager topoManager, IToposolidPropertiesStorage toposolidPropertiesStorage)
        {
            _topoManager = topoManager;
            _toposolidPropertiesStorage = toposolidPropertiesStorage;
        }

        /// <summary>
        /// Must be called before any other method, since _doc stays null until then.
        /// </summary>
        public void Init(UIApplication uiApp)
        {
            _doc = uiApp.ActiveUIDocument.Document;
        }

        public void SetInitialProperties(ElementId elemId)
        {
            _properties = CreateProperties(elemId);
            // Null properties yield InvalidElementId, so the duplicate step returns
            // InvalidElementId without touching the document.
            _referenceTypeId = DuplicateExistingTypeForReferenceType(_properties?.TypeId ?? ElementId.InvalidElementId);
            _properties?.SetReferenceTypeId(_referenceTypeId);
        }

        private ElementId DuplicateExistingTypeForReferenceType(ElementId existingTypeId)
        {
            if (existingTypeId.Equals(ElementId.InvalidElementId))
                return ElementId.InvalidElementId;

            // Remembered so IsRecreationNeeded can tell whether the main type has changed since
            // this reference type was made.
            _previousMainTypeId = existingTypeId;

            var toposolidType = _doc.GetElement(existingTypeId) as ToposolidType;

            var newType = DuplicateType(toposolidType);

            // The material of the layer with the lowest LayerId is kept. With no layers, the
            // single layer gets InvalidElementId as its material.
            var sortedLayers = newType.GetCompoundStructure().GetLayers().OrderBy(s => s.LayerId);
            var firstOrDefaultLayer = sortedLayers.FirstOrDefault();
            var materialId = firstOrDefaultLayer?.MaterialId ?? ElementId.InvalidElementId;

            // The reference type keeps a single structure layer at the minimum thickness the API
            // allows, with no variable layer and no end cap.
            var compoundStructure = CompoundStructure.CreateSingleLayerCompoundStructure(MaterialFunctionAssignment.Structure,
                CompoundStructure.GetMinimumLayerThickness(),
                materialId);
            compoundStructure.VariableLayerIndex = -1;
            compoundStructure.EndCap = EndCapCondition.NoEndCap;

            newType.SetCompoundStructure(compoundStructure);

            return newType.Id;
        }

        private ElementId GetExistingTypeId()
        {
            var collector = new FilteredElementCollector(_doc)
                .OfClass(typeof(ToposolidType));

            return collector.FirstElement().Id;
        }

        private ToposolidType DuplicateType(ToposolidType toposolidType)
        {
            var typeName = GetTypeName();
            var newType = toposolidType.Duplicate(typeName);
            return newType as ToposolidType;
        }

        private string GetTypeName()
        {
            var names = new FilteredElementCollector(_doc).OfClass(typeof(ToposolidType)).Select(s => s.Name).ToList();

            // The "(duplicate)" name is used while it is free; once taken, numbered names are
            // tried.
            if (!names.Any(x => x.Equals(DefaultToposolidTypeName + "(duplicate)")))
            {
                return "ReferenceToposolidType(duplicate)";
            }

            // Tries "ReferenceToposolidType(0)" through "(68)" and returns the first unused one,
            // or null if all 69 are taken. For example, if "(duplicate)" and "(0)" exist, "(1)" is
            // returned.
            return Enumerable.Range(0, 69).Select(s => $"ReferenceToposolidType({s})")
                .FirstOrDefault(x => !names.Any(y => y.Equals(x)));
        }

        /// <summary>
        /// A valid Toposolid supplies its own properties. Otherwise the stored document properties
        /// are used, and phases are copied only when the element is a TopographySurface.
        /// </summary>
        private ToposolidPropertiesBase CreateProperties(ElementId elemId)
        {
            if (IsElemValid(elemId) && IsToposolid(elemId))
                return new ToposolidPropertiesBase(_doc.GetElement(elemId));

            var toposolidPropertiesBase = GetPropertiesFromDocument();

            if (IsElemValid(elemId))
            {
                SetPhasesFromInitialElement(toposolidPropertiesBase, elemId);
            }

            return toposolidPropertiesBase;
        }

        private void SetPhasesFromInitialElement(ToposolidPropertiesBase toposolidPropertiesBase, ElementId elemId)
        {
            if (_doc == null)
                return;

            if (_doc.GetElement(elemId) is not TopographySurface topo)
                return;

            toposolidPropertiesBase.PhaseCreated = topo.get_Parameter(BuiltInParameter.PHASE_CREATED).AsElementId();
            toposolidPropertiesBase.PhaseDemolished = topo.get_Parameter(BuiltInParameter.PHASE_DEMOLISHED).AsElementId();
        }

        private ToposolidPropertiesBase GetPropertiesFromDocument()
        {
            return _toposolidPropertiesStorage.Get(_doc);
        }

        private bool IsToposolid(ElementId elemId)
        {
            var element = _doc.GetElement(elemId);
            return element is Toposolid;
        }

        /// <summary>
        /// Non-null, not InvalidElementId, present in the document and still a valid object, so a
        /// deleted element counts as invalid.
        /// </summary>
        private bool IsElemValid(ElementId elemId)
        {
            if (elemId == null)
                return false;

            if (elemId.Equals(ElementId.InvalidElementId))
                return false;

            var element = _doc.GetElement(elemId);

            if (element == null)
                return false;

            return element.IsValidObject;
        }

        public ToposolidPropertiesBase GetCurrentProperties()
        {
            return _properties;
        }

        public void SaveProperties(ToposolidPropertiesBase toposolidPropertiesBase)
        {
            _properties = toposolidPropertiesBase;

            // Runs before SetReferenceTypeId so the properties receive the possibly new reference
            // type id.
            CreateNewReferenceSurfaceType();

            _properties.SetReferenceTypeId(_referenceTypeId);
        }

        private void CreateNewReferenceSurfaceType()
        {
            if (!IsRecreationNeeded())
                return;

            var newType = DuplicateExistingTypeForReferenceType(_properties.TypeId);

            // Deletes the old reference type, because _referenceTypeId still holds the old id at
            // this point. Assigning the new id first would make this delete the type just created.
            DeleteReferenceSurfaceType();

            _topoManager.SetTypeId(newType);
            _referenceTypeId = newType;
        }

        private bool IsRecreationNeeded()
        {
            if (!IsElemValid(_referenceTypeId))
                return true;

            // For example, if the main type changed from A to B, the stored previous id A differs
            // from B and recreation is needed. The stored id is updated inside
            // DuplicateExistingTypeForReferenceType.
            return _properties.TypeId.Equals(_previousMainTypeId) == false ;
        }

        public ElementId GetReferenceSurfaceTypeId()
        {
            if (IsElemValid(_referenceTypeId))
                return _referenceTypeId;

            // Recreates the reference type when it has been deleted or is otherwise invalid, and
            // caches the new id.
            return _referenceTypeId = DuplicateExistingTypeForReferenceType(_properties.TypeId);
        }

        /// <summary>
        /// Copies the type, phases, curve edge condition and misc data onto elem, leaving level and
        /// offset unchanged.
        /// </summary>
        public void SetPropertiesExceptLevelAndOffset(Element elem)
        {
            _properties.SetType(elem);
            _properties.SetPhases(elem);
            _properties.SetCurveEdgeCondition(elem);
            _properties.SetMiscData(elem);
        }

        public void DeleteReferenceSurfaceType()
        {
            if (!IsElemValid(_referenceTypeId))
                return;

            _doc.Delete(_referenceTypeId);
        }

        /// <summary>
        /// Persists the current properties so that GetPropertiesFromDocument can read them back in
        /// a later session.
        /// </summary>
        public void SavePropertiesToDocument()
        {
            _toposolidPropertiesStorage.Save(_doc, _properties);
        }
    }
}
