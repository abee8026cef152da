/*
 * Operation executor for topography border editing, built from thirteen injected services. These
 * cover permissions, element processing, toposolid building, curve loops, sketches, contours,
 * border analysis, point comparison, visibility, curve fetching and element caching. The document,
 * the UI application and the per-TopoKind wrapper dictionary are not set by the constructor, and
 * Dispose only resets that dictionary.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using Controls;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopoBorderEditor : IOperationExecutor, IDisposable
{       
    private readonly IOeResolver _OeResolver;
    private readonly IPermissionChecker _PermissionChecker;
    private readonly IElementProcessor _ElementProcessor;
    private readonly IToposolidBuilder _ToposolidBuilder;
    private readonly ICurveLoopExtractor _CurveLoopExtractor;
    private readonly ISketchEditor _SketchEditor;
    private readonly ContourStorage _ContourStorage;
    private readonly IToposolidResolver _ToposolidResolver;
    private readonly ITopoBordersAnalyser _ITopoBordersAnalyser;
    private readonly IRTreeXYZComparer _IRTreeXYZComparer;
    private readonly IVisibilityController _VisibilityController;
    private readonly ICurveFetcher _CurveFetcher;
    private readonly ElementCache _ElementCache;
    /// <summary>
    /// These fields are not assigned in the constructor and stay null until other code sets them.
    /// </summary>
    private Document _Document;
    private UIApplication _UiApplication;
    /// <summary>
    /// Holds one wrapper per TopoKind, since dictionary keys admit no duplicate kinds.
    /// </summary>
    private Dictionary<TopoKind, ITopoElementWrapper> _CurveControllerDictionary;
    
    /// <summary>
    /// Stores each dependency as given, with no null checks on the arguments.
    /// </summary>
    public TopoBorderEditor(IOeResolver oeResolver, IPermissionChecker permissionChecker, IElementProcessor elementProcessor, IToposolidBuilder toposolidBuilder, ICurveLoopExtractor curveLoopExtractor, 
                                    ISketchEditor sketchEditor, ContourStorage contourStorage, IToposolidResolver toposolidResolver, ITopoBordersAnalyser iTopoBordersAnalyser, IRTreeXYZComparer iRTreeXYZComparer, 
                                    IVisibilityController visibilityController, ICurveFetcher curveFetcher, ElementCache elementCache)
    {
        _OeResolver = oeResolver;
        _PermissionChecker = permissionChecker;
        _ElementProcessor = elementProcessor;
        _ToposolidBuilder = toposolidBuilder;
        _CurveLoopExtractor = curveLoopExtractor;
        _SketchEditor = sketchEditor;
        _ContourStorage = contourStorage;
        _ToposolidResolver = toposolidResolver;
        _ITopoBordersAnalyser = iTopoBordersAnalyser;
        _IRTreeXYZComparer = iRTreeXYZComparer;
        _VisibilityController = visibilityController;
        _CurveFetcher = curveFetcher;
        _ElementCache = elementCache;
    }

    public void Dispose()
    {
        // Dispose replaces the dictionary with a new empty one instead of clearing the old one.
        // The injected services and the document fields are left untouched.
        _CurveControllerDictionary = new Dictionary<TopoKind, ITopoElementWrapper>();
    }
}
