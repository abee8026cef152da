/*
 * Builds two edit steps from the injected services and runs their lifecycle hooks in list order:
 * the preview step first, then the topography edit step. Initialize must run before any other
 * member, because it stores the application and creates the step list. RunAllWithApplication
 * passes that application to each step's WhenConstructed, and RunAll calls each step's
 * WhenFinished. Click-point and enable requests go only to the topography edit step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class ItemListPresenter : EditCommandBase
{
    readonly IResultApplier _gridToolInen;
    readonly SelectionManager _configFileService;
    readonly IPressKey _pressKey;
    readonly HighlightSettings _clickPointProcessing;

    List<IEditStep> _listICategoryVmChangeHeler;

    Autodesk.Revit.UI.UIApplication _UiApplication;

    public ItemListPresenter(IResultApplier gridToolInen, SelectionManager configFileService, IPressKey pressKey, HighlightSettings clickPointProcessing)
    {
        _gridToolInen = gridToolInen;
        _pressKey = pressKey;
        _configFileService = configFileService;
        _clickPointProcessing = clickPointProcessing;
    }

    /// <summary>
    /// Throws NullReferenceException if Initialize has not run, since the list is still null.
    /// </summary>
    public void RunAllWithApplication()
    {
        foreach (var item in _listICategoryVmChangeHeler)
        {
            item.WhenConstructed(_UiApplication);
        }
    }

    public void RunAll()
    {
        foreach (var item in _listICategoryVmChangeHeler)
        {
            item.WhenFinished();
        }
    }

    public void Initialize(UIApplication UiApplication)
    {
        _UiApplication = UiApplication;
        // Both steps share the same IResultApplier instance.
        _listICategoryVmChangeHeler = new List<IEditStep>()
        {   new PreviewStep(_gridToolInen),
            new TopographyEditStep (_gridToolInen, _pressKey, _configFileService, _clickPointProcessing)
        };
    }

    public ValueTuple<Point, Point> GetClickCategoryGUIPoints()
    {
        // With no topography step this returns a default tuple, so both points are (0,0).
        if (_listICategoryVmChangeHeler.FirstOrDefault((x) => x is TopographyEditStep) is not TopographyEditStep categoryVmChangeHelerOnly ) return new ValueTuple<Point, Point>();
        return categoryVmChangeHelerOnly.GetClickCategoryGUIPoints();

    }

    public void SetActive(bool bl)
    {
       TopographyEditStep categoryVmChangeHelerOnly = _listICategoryVmChangeHeler.
            FirstOrDefault((x) => x is TopographyEditStep) as TopographyEditStep;
        // Without a topography step the call does nothing.
        if (categoryVmChangeHelerOnly == null) return;
            categoryVmChangeHelerOnly.SetFormEnabled(bl);

    }
}
