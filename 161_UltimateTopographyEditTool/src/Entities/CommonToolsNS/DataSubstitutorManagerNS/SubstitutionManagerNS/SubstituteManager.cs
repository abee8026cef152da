/*
 * Copies data from a source Revit element onto a destination element by handing each kind of data
 * to an injected helper, chosen by flags on CopySettings. SubstituteData runs its steps in a fixed
 * order: set saved extensible-storage entities on the destination, return early if both elements
 * share an Id, then copy parameters, graphic overrides, dimensions and tags, hosts, and cuts and
 * joins, and finally substitute in storages. SubstituteDataDirectly first saves and strips the
 * source's storage entities through the same storage substitutor, then calls SubstituteData.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.CutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.DimentionAndTagsCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.ExtensibleStorageSubstitutorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.OverridePropertiesCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.ParametersCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.RailingHostReseterNS;
using UltimateTopographyEditTool.Entities.DataCopierNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.SubstitutionManagerNS
{
    internal class SubstituteManager : ISubstituteManager
    {
        private readonly IParametersCopierWithShared _parametersCopierWithShared;
        private readonly IOverridePropertiesCopier _overridePropertiesCopier;
        private readonly IDimensionAndTagsCopier _dimensionAndTagsCopier;
        private readonly IExtensibleStorageSubstitutor _extensibleStorageSubstitutor;
        private readonly ICutManager _cutManager;
        private readonly IRailingHostReSetter _railingHostReSetter;


        /// <summary>
        /// The railing host resetter comes fourth here but is stored last, so callers must pass
        /// arguments in this parameter order, not the field order.
        /// </summary>
        public SubstituteManager(IParametersCopierWithShared parametersCopierWithShared,
            IOverridePropertiesCopier overridePropertiesCopier,
            IDimensionAndTagsCopier dimensionAndTagsCopier,
            IRailingHostReSetter railingHostReSetter,
            IExtensibleStorageSubstitutor extensibleStorageSubstitutor, ICutManager cutManager)
        {
            _parametersCopierWithShared = parametersCopierWithShared;
            _overridePropertiesCopier = overridePropertiesCopier;
            _dimensionAndTagsCopier = dimensionAndTagsCopier;
            _extensibleStorageSubstitutor = extensibleStorageSubstitutor;
            _cutManager = cutManager;
            _railingHostReSetter = railingHostReSetter;
        }

        public void SubstituteData(Element sourceElement, Element destinationElement,
            CopySettings copySettings)
        {
            // This runs before the same-Id check below, so entities are set even when source and
            // destination are the same element.
            if (copySettings.MoveStorages)
            {
                _extensibleStorageSubstitutor.SetSavedEntities(destinationElement);
            }


            // When both elements share an Id, every later step is skipped and only the storage
            // step above has run.
            if (sourceElement.Id.Equals(destinationElement.Id)) return;

            // Built-in parameters listed in ParametersNotToCopy are passed on as exclusions.
            if (copySettings.CopyParameters)
                CopyParameters(sourceElement, destinationElement, copySettings.ParametersNotToCopy);

            if (copySettings.CopyOverrideGraphicSettings)
                OverrideVisibilitySetteing(sourceElement, destinationElement);

            if (copySettings.CopyDimensionsAndTags)
                CopyDimensionAndTags(sourceElement, destinationElement);

            if (copySettings.CopyHosts)
                ResetHosts(sourceElement, destinationElement);

            if (copySettings.CopyCutsAndJoints) RepeatCutsAndJoins(sourceElement, destinationElement); 

            // This runs last, after every other enabled copy step has changed the destination.
            if (copySettings.SubstituteDataInStorages)
                _extensibleStorageSubstitutor.SubstituteInStoragesWithRefrenceToElement(sourceElement,
                    destinationElement);
        }

        private void RepeatCutsAndJoins(Element sourceElement, Element destinationElement)
        {
            _cutManager.RepeatCutAndJoins(sourceElement, destinationElement);
        }

        public void SubstituteDataDirectly(Element sourceElement, Element destinationElement,
            CopySettings copySettings)
        {
            // Saving and deleting happen before SubstituteData, so with MoveStorages set the
            // destination receives the entities saved from the source here; GUIDs in
            // StoragesNotToCopy are passed to the save call.
            SaveEntitiesAndDeleteFromElement(sourceElement, copySettings.StoragesNotToCopy);
            SubstituteData(sourceElement, destinationElement, copySettings);
        }

        public void SaveEntitiesAndDeleteFromElement(Element elem, IList<Guid> guidToIgnoreToCopy)
        {
            // Saving must come before deleting: the reverse order would find no entities left to
            // save.
            _extensibleStorageSubstitutor.SaveEntities(elem, guidToIgnoreToCopy);
            // No ignore list is passed here, so entities whose GUIDs were skipped by the save call
            // are still deleted from the element.
            _extensibleStorageSubstitutor.DeleteAllEntities(elem);
        }

        private void ResetHosts(Element sourceElement, Element destinationElement)
        {
            _railingHostReSetter.Reset(sourceElement, destinationElement);
        }

        private void CopyDimensionAndTags(Element sourceElement, Element destinationElement)
        {
            _dimensionAndTagsCopier.Copy(sourceElement, destinationElement);
        }

        private void OverrideVisibilitySetteing(Element sourceElement, Element destinationElement)
        {
            _overridePropertiesCopier.Copy(sourceElement, destinationElement);
        }

        private void CopyParameters(Element sourceElement,
            Element destinationElement, IList<BuiltInParameter> exceptBuiltInParameters)
        {
            _parametersCopierWithShared.Copy(sourceElement, destinationElement, exceptBuiltInParameters);
        }
    }
}
