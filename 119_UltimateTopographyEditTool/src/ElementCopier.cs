/*
 * Copies data from a source Revit element to an assigned element by handing each kind of data to
 * an injected helper. CopyData runs each step only when its flag in the settings is set. The steps
 * run in a fixed order: storage clearing, parameters, graphic overrides, dimensions and tags,
 * hosts, cuts and joints, then storage substitution. CopyAll first collects and deletes the
 * source's extensible storage, then runs the same dispatch.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.DataCopierNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementCopier : IDataCopier2
{
    private readonly IParameterCopier _parametersCopier;
    private readonly IElementRelation _overrideGraphicSettingsCopier;
    private readonly IElementLinker2 _temporaryDataTracker;
    private readonly IElementRemover _storageWorker;
    private readonly IElementCopier _cutsAndJointsCopier;
    private readonly IElementRelator _hostTasks;

    public ElementCopier(
        IParameterCopier pc,
        IElementRelation overrideGraphicSettingsCopier,
        IElementLinker2 tempData,
        IElementRelator hostTasks,
        IElementRemover sw,
        IElementCopier cutsAndJointsCopier)
    {
        _parametersCopier = pc;
        _overrideGraphicSettingsCopier = overrideGraphicSettingsCopier;
        _temporaryDataTracker = tempData;
        _storageWorker = sw;
        _cutsAndJointsCopier = cutsAndJointsCopier;
        _hostTasks = hostTasks;
    } 
    
    public void CopyData(Element sourceElement, Element assignedElement,
        CopySettings copySettings)
    {
        // Storage is cleared on the assigned element before the identity check, so this happens
        // even when source and target are the same element.
        if(copySettings.MoveStorages)
            _storageWorker.ClearElement(assignedElement);
        
        // When source and target are the same element, every copy step after the storage clear is
        // skipped.
        if(sourceElement.Id.Equals(assignedElement.Id))
            return;
        if(copySettings.CopyParameters)
            CopyParameters(sourceElement, assignedElement, copySettings.ParametersNotToCopy);
        if(copySettings.CopyOverrideGraphicSettings)
            CopyOverridedGraph(sourceElement, assignedElement);
        if(copySettings.CopyDimensionsAndTags)
            CopyDimensionTag(sourceElement, assignedElement);
        if(copySettings.CopyHosts)
            CopyHosts(sourceElement, assignedElement);
        // This two-argument overload goes to the cuts-and-joints copier, not the parameter copier.
        if(copySettings.CopyCutsAndJoints)
            CopyParameters(sourceElement, assignedElement);
        if(copySettings.SubstituteDataInStorages)
            _storageWorker.CopyExtensibleData(sourceElement, assignedElement);
    }

    private void CopyParameters(Element sourceElement, Element assignedElement)
    {
        _cutsAndJointsCopier.CopyCutsAndJoints(sourceElement, assignedElement);
    }

    public void CopyAll(Element sourceElement, Element assignedElement,
        CopySettings copySettings)
    {
        // Pending storage entities are collected from the source, with StoragesNotToCopy passed
        // along, and its extensible data is deleted before the flag-driven copy runs.
        // SubstituteDataInStorages then writes the data onto the assigned element.
        CopyData(sourceElement, copySettings.StoragesNotToCopy);
        CopyData(sourceElement, assignedElement, copySettings);
    }

    public void CopyData(Element element, IList<Guid> storagesNotToCopy)
    {
        _storageWorker.CollectPendingEntities(element, storagesNotToCopy);
        _storageWorker.DeleteExtensibleData(element);
    }
    
    private void CopyHosts(Element sourceElement, Element assignedElement)
    {
        _hostTasks.RelateElements(sourceElement, assignedElement);
    }

    private void CopyDimensionTag(Element sourceElement, Element assignedElement)
    {
        _temporaryDataTracker.CopyDimensions(sourceElement, assignedElement);
    }

    private void CopyOverridedGraph(Element sourceElement, Element assignedElement)
    {
        _overrideGraphicSettingsCopier.RelateElements(sourceElement, assignedElement);
    }

    private void CopyParameters(Element sourceElement, Element assignedElement, IList<BuiltInParameter> parametersNotToCopy)
    {
        _parametersCopier.CopyParameters(sourceElement, assignedElement, parametersNotToCopy);
    }
}
