/*
 * Keeps the collaborators passed to its constructor, which are configuration, an availability
 * check and a default template provider. It also holds fields for the Revit document and UI
 * application, and a fixed list of the view types it supports.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class AnalysisViewProvider : IViewApplier
{
    private readonly IConfigHolder _configHolder;
    private readonly IAvailabilityCheck _availabilityCheck;
    private readonly IDefaultTemplateProvider _defaultTemplateProvider;
    private Document _doc;
    private UIApplication _uiApp;
    /// <summary>
    /// Only area plans, ceiling plans, floor plans and 3D views are listed; every other ViewType,
    /// such as sections or elevations, is absent from this list.
    /// </summary>
    private IList<ViewType> _supportedViewTypes = new List<ViewType>
    {
        ViewType.AreaPlan,
        ViewType.CeilingPlan,
        ViewType.FloorPlan,
        ViewType.ThreeD
    };

    public AnalysisViewProvider(IConfigHolder configHolder, IAvailabilityCheck availabilityCheck, IDefaultTemplateProvider defaultTemplateProvider)
    {
        _configHolder = configHolder;
        _availabilityCheck = availabilityCheck;
        _defaultTemplateProvider = defaultTemplateProvider;
    }
}
