/*
 * Declares internal contracts for moving data between Revit elements. They cover resolving an
 * element id for a topography element kind, moving and copying stored data, copying parameters and
 * dimensions, and merging or relating two elements. Only signatures are given, so behaviour and
 * call order rest with the implementations. Every method here that takes two elements takes the
 * source first and the destination second.
 */
using System;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IElementSettingsAccessor
{
    /// <summary>
    /// Returns a TransactionSetter, which is also a Revit IFailuresPreprocessor, chosen by the
    /// topography element kind passed in.
    /// </summary>
    TransactionSetter CreateAccessor(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType typeNoEventArgs);
}

internal interface IDataCopierFactory
{
    /// <summary>
    /// Despite the factory name, this returns a resolver rather than a copier, one for each
    /// topography element kind.
    /// </summary>
    IElementIdResolver CreateResolver(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType typeNoEventArgs);
}

internal interface IElementIdResolver
{
    /// <summary>
    /// The resolver needs both the running UIApplication and a TopographyBuilder to produce the
    /// ElementId.
    /// </summary>
    Autodesk.Revit.DB.ElementId ResolveElementId(Autodesk.Revit.UI.UIApplication uiapp, TopographyBuilder builder);
}

internal interface IDataCopier3
{
    void MoveStorages(Autodesk.Revit.DB.Element element, UltimateTopographyEditTool.Entities.DataCopierNS.CopySettings settings);
    /// <summary>
    /// The index is nullable, so callers may pass null for it; the settings object travels with
    /// every copy, as it does in MoveStorages.
    /// </summary>
    void CopyData(Autodesk.Revit.DB.Element sourceElement, Autodesk.Revit.DB.Element destinationElement, UltimateTopographyEditTool.Entities.DataCopierNS.CopySettings settings, int? index);
}

internal interface IElementCopier
{
    void Copy(Autodesk.Revit.DB.Element sourceElement, Autodesk.Revit.DB.Element destinationElement);
}

internal interface IElementRemover
{
    void CopyExtensibleData(Autodesk.Revit.DB.Element sourceElement, Autodesk.Revit.DB.Element destinationElement);
    void DeleteExtensibleData(Autodesk.Revit.DB.Element element);
    void ClearElement(Autodesk.Revit.DB.Element element);
    /// <summary>
    /// The schema GUIDs come in as a list next to the element whose entities are collected.
    /// </summary>
    void CollectPendingEntities(Autodesk.Revit.DB.Element element, System.Collections.Generic.IList<System.Guid> schemaGuids);
}

internal interface IElementLinker2
{
    void CopyDimensions(Autodesk.Revit.DB.Element sourceElement, Autodesk.Revit.DB.Element destinationElement);
    void ClearDimensions();
    /// <summary>
    /// CacheDimensions and GroupElements both take the document and a list of toposolid element
    /// ids, while ClearDimensions takes no arguments, so any cached dimensions must live in the
    /// implementing object.
    /// </summary>
    void CacheDimensions(Autodesk.Revit.DB.Document doc, System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> toposolidElementIdList);
    void GroupElements(Autodesk.Revit.DB.Document doc, System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> toposolidElementIdList);
}

internal interface IParameterCopier
{
    /// <summary>
    /// The caller names the parameters to copy as a list of BuiltInParameter values.
    /// </summary>
    void CopyParameters(Autodesk.Revit.DB.Element sourceElement, Autodesk.Revit.DB.Element destinationElement, System.Collections.Generic.IList<Autodesk.Revit.DB.BuiltInParameter> parameters);
}

internal interface IElementMerger
{
    void MergeElements(Autodesk.Revit.DB.Element sourceElement, Autodesk.Revit.DB.Element destinationElement);
}

internal interface IElementRelation
{
    void RelateElements(Autodesk.Revit.DB.Element sourceElement, Autodesk.Revit.DB.Element destinationElement);
}
