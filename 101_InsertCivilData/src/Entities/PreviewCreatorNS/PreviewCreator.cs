/*
 * Builds a WPF Revit preview control over a new isometric 3D view of the active document, then
 * restricts that view to requested elements. Init must run first: it stores the document, creates
 * and configures the view in its own transaction, and wraps it in a PreviewControl that zooms to
 * fit once loaded. SetVisibleElementIds and SetCurrentDisplayStyle each open their own transaction
 * on that stored document and view. They return without changes if Init produced no view or the
 * view was deleted. Dispose releases the control.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.InterfaceManagerNS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace InsertCivilData.Entities.PreviewCreatorNS;

internal class PreviewCreator : IPreviewCreator
{
    private readonly IInterfaceManager _interfaceManager;

    private PreviewControl _control;
    private Document _doc;
    private View3D _view;
    public PreviewCreator(IInterfaceManager interfaceManager)
    {
        _interfaceManager = interfaceManager;
    }
    public UserControl Init(UIApplication uiApplication)
    {
        InitVariables(uiApplication);

        _view = CreateNew3DView();
        // No 3D view family type exists, so no control is created and callers receive null.
        if (_view == null)
            return null;

        _control = new PreviewControl(_doc, _view.Id);

        // The zoom is deferred until the control has been loaded into the UI.
        _control.Loaded += (sender, e) => {
            _control.UIView.ZoomToFit();
        };

        return _control;
    }
    private void InitVariables(UIApplication uiApplication)
    {
        _doc = uiApplication.ActiveUIDocument.Document;
    }
    private View3D CreateNew3DView()
    {
        using Transaction transaction = new(_doc);

        transaction.Start("Create preview 3d view");

        ViewFamilyType viewFamilyType = new FilteredElementCollector(_doc)
            .OfClass(typeof(ViewFamilyType))
            .Cast<ViewFamilyType>()
            .FirstOrDefault(x => x.ViewFamily.Equals(ViewFamily.ThreeDimensional));

        // Leaving here disposes the started transaction without a commit, which rolls it back in
        // the Revit API.
        if (viewFamilyType == null)
            return null;

        View3D view = View3D.CreateIsometric(_doc, viewFamilyType.Id);

        _interfaceManager.TurnOnAllCategories(view);
        _interfaceManager.TurnOffTopoTriangulation(view);
        _interfaceManager.MakeVisibleAllWorksets(view);

        view.DisplayStyle = DisplayStyle.Shading;
        // An empty isolation is applied and made permanent before any ids are supplied.
        view.IsolateElementsTemporary(new List<ElementId>());
        view.ConvertTemporaryHideIsolateToPermanent();

        transaction.Commit();

        return view;
    }
    /// <summary>
    /// Silently ignores null ids or a missing or deleted view. Ids are resolved to elements so that
    /// unknown or deleted ones drop out. Elements currently hidden in the view are unhidden, the
    /// remaining set is isolated permanently, and each gets an opaque surface override, all in one
    /// transaction. An empty list still applies an empty isolation. A failed zoom is swallowed,
    /// because the view change is already committed.
    /// </summary>
    public void SetVisibleElementIds(IList<ElementId> ids)
    {
        if (_view == null)
            return;

        if (!_view.IsValidObject)
            return;

        if (ids == null)
            return;

        using (Transaction transaction = new(_doc))
        {
            transaction.Start("Set element isolation");

            var validBelements = ids
                .Select(_doc.GetElement)
                .Where(IsValidElem)
                .Select(s => s.Id)
                .ToList();

            // Only elements that can be hidden and are hidden in this view are passed to
            // UnhideElements, which is skipped when there are none.
            var idsToUnIsolate = validBelements
                .Select(s => _doc.GetElement(s))
                .Where(x => x.CanBeHidden(_view))
                .Where(x => x.IsHidden(_view))
                .Select(s => s.Id)
                .ToList();

            if (idsToUnIsolate.Any())
            {
                _view.UnhideElements(idsToUnIsolate);
            }

            _view.IsolateElementsTemporary(validBelements);
            _view.ConvertTemporaryHideIsolateToPermanent();
            SetTransparency(validBelements, 0);

            transaction.Commit();
        }
        try
        {
            _control.UIView.ZoomToFit();
        }
        catch { }
    }
    private bool IsValidElem(Element elem)
    {
        if (elem == null)
            return false;

        return elem.IsValidObject;
    }
    /// <summary>
    /// Overwrites only the surface transparency in each element's existing overrides; a value of 0
    /// is fully opaque, and an empty list returns at once.
    /// </summary>
    private void SetTransparency(IList<ElementId> idsToHide, int value)
    {
        if (!idsToHide.Any())
            return;

        foreach (var id in idsToHide)
        {
            var overrideGraphic = _view.GetElementOverrides(id);
            overrideGraphic.SetSurfaceTransparency(value);
            _view.SetElementOverrides(id, overrideGraphic);
        }
    }
    public void Dispose()
    {
        _control?.Dispose();
    }
    public void SetCurrentDisplayStyle(DisplayStyle displayStyle)
    {
        // A null view and a deleted view are both treated as nothing to change.
        if (!(_view?.IsValidObject ?? false)) 
            return;

        using Transaction transaction = new(_doc);
        transaction.Start("Change Display mode");

        _view.DisplayStyle = displayStyle;

        transaction.Commit();
    }
}
