/*
 * Moves data from a source Revit element to a destination element by handing each kind of data to
 * an injected helper, with CopySettings flags choosing which helpers run. SubstituteDataDirectly
 * first saves the source's extensible storage entities, apart from ignored schema GUIDs, and
 * deletes them from the source. It then runs SubstituteData, which can pass the destination to
 * SetSavedEntities. SaveEntities receives only the source and SetSavedEntities only the
 * destination, so saved data travels through the storage helper between those calls, and saving
 * must come first.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.CutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.DimentionAndTagsCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.ExtensibleStorageSubstitutorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.ParametersCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.RailingHostReseterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.SubstitutionManagerNS;
using UltimateTopographyEditTool.Entities.DataCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.OverridePropertiesCopierNS;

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
        /// Each helper is called only when its matching CopySettings flag is set. The storage
        /// helper is the exception: three flags use it, and so does
        /// SaveEntitiesAndDeleteFromElement.
        /// </summary>
        public SubstituteManager(IParametersCopierWithShared parametersCopierWithShared, IOverridePropertiesCopier overridePropertiesCopier, IDimensionAndTagsCopier dimensionAndTagsCopier, IRailingHostReSetter railingHostReSetter, IExtensibleStorageSubstitutor extensibleStorageSubstitutor, ICutManager cutManager)
        {
            _parametersCopierWithShared = parametersCopierWithShared;
            _overridePropertiesCopier = overridePropertiesCopier;
            _dimensionAndTagsCopier = dimensionAndTagsCopier;
            _railingHostReSetter = railingHostReSetter;
            _extensibleStorageSubstitutor = extensibleStorageSubstitutor;
            _cutManager = cutManager;
        }

        /// <summary>
        /// The MoveStorages step runs before the identity check, so it happens even when source and
        /// destination are the same element. For example, if MoveStorages and CopyParameters are
        /// both true and both arguments share an Id, SetSavedEntities runs but CopyParameters does
        /// not.
        /// </summary>
        public void SubstituteData(Element sourceElement, Element destinationElement, CopySettings copySettings)
        {
            if(copySettings.MoveStorages) _extensibleStorageSubstitutor.SetSavedEntities(destinationElement);

            // Ids are compared instead of object references, so two Element objects for the same
            // model element count as the same element.
            if (sourceElement.Id.Equals(destinationElement.Id)) return;
            if (copySettings.CopyParameters) CopyParameters(sourceElement, destinationElement, copySettings.ParametersNotToCopy);
            if (copySettings.CopyOverrideGraphicSettings) OverrideVisibilitySetteing(sourceElement, destinationElement);
            if (copySettings.CopyDimensionsAndTags) CopyDimensionAndTags(sourceElement, destinationElement);
            if (copySettings.CopyHosts) ResetHosts(sourceElement, destinationElement);
            if (copySettings.CopyCutsAndJoints) RepeatCutsAndJoins(sourceElement, destinationElement);
            // Storage references are rewritten last, after every other enabled copy step has run.
            if (copySettings.SubstituteDataInStorages) _extensibleStorageSubstitutor.SubstituteInStoragesWithRefrenceToElement(sourceElement, destinationElement);
        }

        private void RepeatCutsAndJoins(Element sourceElement, Element destinationElement)
        {
           _cutManager.RepeatCutAndJoins(sourceElement,destinationElement);
        }

        /// <summary>
        /// When MoveStorages is set, the source's entities are saved here so that SubstituteData
        /// can set them on the destination. They are also deleted from the source before any of the
        /// later copy steps read it.
        /// </summary>
        public void SubstituteDataDirectly(Element sourceElement, Element destinationElement, CopySettings copySettings)
        {
            SaveEntitiesAndDeleteFromElement(sourceElement, copySettings.StoragesNotToCopy);
            SubstituteData(sourceElement, destinationElement, copySettings);
        }

        /// <summary>
        /// Saving must come before deleting, or the entities would be gone before they are stored.
        /// The ignore list reaches only the save step, not the delete step.
        /// </summary>
        public void SaveEntitiesAndDeleteFromElement(Element elem, IList<Guid> guidToIgnoreToCopy)
        {
            _extensibleStorageSubstitutor.SaveEntities(elem, guidToIgnoreToCopy);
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

        /// <summary>
        /// The excluded built-in parameters come from CopySettings.ParametersNotToCopy.
        /// </summary>
        private void CopyParameters(Element sourceElement, Element destinationElement, IList<BuiltInParameter> exceptBuiltInParameters)
        {
            _parametersCopierWithShared.Copy(sourceElement, destinationElement, exceptBuiltInParameters);

        }
    }
}
