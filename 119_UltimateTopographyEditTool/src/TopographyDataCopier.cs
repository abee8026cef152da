/*
 * Copies stored tool data onto a target element through an injected copier. The copy happens
 * either as a storage move governed by the copy settings, or as a copy from a source element
 * followed by optional linking of the two elements. At construction the ids of four data stores
 * are collected as strings.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.DataCopierNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyDataCopier : IDataCopier3
{
    private readonly IDataCopier2 _dataCopier;
    private readonly IElementLinker3 _elementLinker;
    private IList<string> _postOperationalCleanupElements;
    private IList<BuiltInParameter> _propertyElements = new List<BuiltInParameter>()
    {
        (BuiltInParameter)(-1001603),
        (BuiltInParameter)(-1010106),
        (BuiltInParameter)(-1012100),
        (BuiltInParameter)(-1012101),
        (BuiltInParameter)(-1155255),
        (BuiltInParameter)(-1001952)
    };


    public TopographyDataCopier(IDataCopier2 dataCopier,
                                IElementLinker3 elementLinker,
                                ITopographyPointSource pointSource,
                                ISurfaceDataStore surfaceDataStore,
                                IToposolidDataStore toposolidDataStore,
                                ICurveSetStore curveSetStore)
    {
        _dataCopier = dataCopier;
        _elementLinker = elementLinker;
        // The ids are converted to strings once here, so the list is a snapshot taken when the
        // object is built.
        _postOperationalCleanupElements = new List<string>(){
            surfaceDataStore.SurfaceDataId().ToString(),
            toposolidDataStore.ToposolidDataId().ToString(),
            pointSource.PointSetId().ToString(),
            curveSetStore.__n0cdab09b4ea2f10963105676().ToString()};
    }


    public void MoveStorages(Element targetElement, CopySettings postCopyOptions)
    {
        // When the settings turn moving off, nothing is copied at all.
        if (!postCopyOptions.MoveStorages) return;

        // The settings' exclusion list is handed to the copier unchanged.
        _dataCopier.CopyData(targetElement, postCopyOptions.StoragesNotToCopy);
    }

    public void CopyData(Element targetElement, Element sourceElement, CopySettings postCopyOptions, int? index)
    {
        // The copy runs before the guards, so it happens even when target and source are the same
        // element or subregion copying is off.
        _dataCopier.CopyData(targetElement, sourceElement, postCopyOptions);
        // Linking an element to itself is skipped; otherwise the optional index, null included,
        // goes to the linker unchanged.
        if(targetElement.Id.Equals(sourceElement.Id)) return;
        if (!postCopyOptions.CopySubregions) return;

        _elementLinker.LinkElements(targetElement, sourceElement, index);
    }
}
