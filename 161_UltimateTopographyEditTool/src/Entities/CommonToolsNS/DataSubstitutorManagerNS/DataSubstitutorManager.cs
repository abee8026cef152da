/*
 * Moves stored data from one Revit element to another, handing the element data, subregions and
 * excavations each to their own collaborator. Substitute always runs data substitution first. It
 * then copies subregions and then excavations, but only when source and destination are different
 * elements and the settings enable each step. SaveEntitiesAndDeleteFromElement does nothing unless
 * the settings ask for storages to be moved.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.ExcavationCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.SubDivisionCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.SubstitutionManagerNS;
using UltimateTopographyEditTool.Entities.DataCopierNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS
{
    internal class DataSubstitutorManager : IDataSubstitutorManager
    {
        private readonly ISubstituteManager _substituteManager;
        private readonly ISubDivisionCopier _subDivisionCopier;
        private readonly IExcavationCopier _excavationCopier;

        private IList<string> _exceptGuids;
        private IList<BuiltInParameter> _exceptParameters = [BuiltInParameter.TOPO_ELEV_ELEVATION, BuiltInParameter.ELEM_FAMILY_PARAM, BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM, BuiltInParameter.SYMBOL_FAMILY_AND_TYPE_NAMES_PARAM, BuiltInParameter.ELEMENT_COORDINATION_WORKFLOW_CHANGE_TIME, BuiltInParameter.INVALID];
        
        public DataSubstitutorManager(ISubstituteManager substituteManager, ISubDivisionCopier subDivisionCopier, IExternalPointsStorage externalPointsStorage, ITopographyCoordinateSystemStorage topographyCoordinateSystemStorage, IToposolidCoordinateSystemStorage toposolidCoordinateSystemStorage, ICurvesStorage curvesStorage, IExcavationCopier excavationCopier)
        {
            _substituteManager = substituteManager;

            _exceptGuids =
            [
                topographyCoordinateSystemStorage.Guid.ToString(), toposolidCoordinateSystemStorage.Guid.ToString(), externalPointsStorage.Guid.ToString(), curvesStorage.Guid.ToString()
            ];

            _excavationCopier = excavationCopier;

            _subDivisionCopier = subDivisionCopier;
        }

        /// <summary>
        /// When MoveStorages is false the element is left untouched; otherwise the element goes to
        /// the substitute manager together with the StoragesNotToCopy list from the settings.
        /// </summary>
        public void SaveEntitiesAndDeleteFromElement(Element elem, CopySettings copySettings)
        {
            if (!copySettings.MoveStorages) return;

            _substituteManager.SaveEntitiesAndDeleteFromElement(elem, copySettings.StoragesNotToCopy);
        }

        /// <summary>
        /// The version value is used only by the subregion copier; data substitution and excavation
        /// copying ignore it.
        /// </summary>
        public void Substitute(Element sourceElement, Element destinationElement, CopySettings copySettings, int? version)
        {
            SubstituteDataInElements(sourceElement, destinationElement, copySettings);

            // Substituting an element into itself (same Id) changes only its data, so a subregion
            // or excavation is never copied onto the element it came from.
            if (!sourceElement.Id.Equals(destinationElement.Id) && copySettings.CopySubregions) 
                CopySubDivisionsAndSubstituteDataInThem(sourceElement, destinationElement, version);

            // Excavations are copied after subregions, so when both flags are set the subregion
            // copier has already run on the destination.
            if (!sourceElement.Id.Equals(destinationElement.Id) && copySettings.CopyExcavations) 
                CopyExcavations(sourceElement, destinationElement);
        }

        private void CopyExcavations(Element sourceElement, Element destinationElement) => _excavationCopier.Copy(sourceElement, destinationElement);

        private void SubstituteDataInElements(Element sourceElement, Element destinationElement, CopySettings copySettings) =>
            _substituteManager.SubstituteData(sourceElement, destinationElement, copySettings);

        private void CopySubDivisionsAndSubstituteDataInThem(Element sourceElement, Element destinationElement, int? version) =>
            _subDivisionCopier.Copy(sourceElement, destinationElement, version);
    }
}
