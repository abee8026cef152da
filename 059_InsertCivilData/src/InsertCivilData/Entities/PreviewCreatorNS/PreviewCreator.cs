/*
 * Builds a Revit preview panel. Init takes the active document, creates a new shaded isometric 3D
 * view inside a transaction and hides every hideable non-type element in it. It then wraps the
 * view in a PreviewControl that zooms to fit once loaded. SetVisibleElementIds re-hides everything
 * and unhides only the requested elements, clearing their surface transparency, and
 * SetCurrentDisplayStyle switches the shading. These later calls work on the view and document
 * stored by the last Init, so Init must run first, and each model change runs in its own committed
 * transaction named from the resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InsertCivilData.Entities.InterfaceManagerNS;
using InsertCivilData.Properties;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UserControl = System.Windows.Controls.UserControl;

// ReSharper disable All

namespace InsertCivilData.Entities.PreviewCreatorNS;

internal class PreviewCreator : IPreviewCreator
{
    /// <summary>
    /// Supplies the category and topography triangulation switches applied to each new view.
    /// </summary>
    private readonly IInterfaceManager _interfaceManager;
    /// <summary>
    /// Recreated on every successful Init, which disposes the previous control first; Dispose
    /// releases the current one.
    /// </summary>
    private PreviewControl _control;
    private Document _doc;
    private UIDocument _uidoc;
    /// <summary>
    /// Null until Init succeeds, and null again after an Init that found no 3D view family type;
    /// the public setters check this before using it.
    /// </summary>
    private View3D _view;

    public PreviewCreator(IInterfaceManager interfaceManager)
    {
        _interfaceManager = interfaceManager;
    }

    /// <summary>
    /// Returns null when the document has no 3D view family type, and in that case the previous
    /// control is left as it was.
    /// </summary>
    public UserControl Init(UIApplication uiApplication)
    {
        InitVariables(uiApplication);
        _view = CreateNew3DView();
        if (_view == null) return null;
        _control?.Dispose();
        _control = new PreviewControl(_doc, _view.Id);
        // Zoom to fit runs on Loaded rather than here, and ViewZoom swallows any exception it
        // raises.
        _control.Loaded += ViewZoom;
        return _control;
    }

    private void ViewZoom(object sender, System.Windows.RoutedEventArgs e)
    {
        try
        {
            _control.UIView.ZoomToFit();
        }
        catch
        {
            // ignored
        }
    }

    private void InitVariables(UIApplication uiApplication)
    {
        // Both fields come from the active UI document, so with no open document this line throws.
        _doc = uiApplication.ActiveUIDocument.Document;
        _uidoc = uiApplication.ActiveUIDocument;
    }

    private View3D CreateNew3DView()
    {
        // Regenerate runs inside the transaction before the view is created. If no family type is
        // found, the method returns without Commit, and the using declaration disposes the
        // transaction uncommitted.
        using var transaction = new Transaction(_doc);
        transaction.Start(Resources.Create3dView);
        _doc.Regenerate();

        // Takes the first view family type whose family is three-dimensional; which one that is
        // follows the collector's order.
        var viewFamilyType = new FilteredElementCollector(_doc)
            .OfClass(typeof(ViewFamilyType))
            .Cast<ViewFamilyType>()
            .FirstOrDefault(x => x.ViewFamily == ViewFamily.ThreeDimensional);

        if (viewFamilyType == null)
            return null;
            
        var view3D = View3D.CreateIsometric(_doc, viewFamilyType.Id);
        _interfaceManager.TurnOnAllCategories(view3D);
        _interfaceManager.TurnOffTopoTriangulation(view3D);
        view3D.DisplayStyle = DisplayStyle.Shading;
        // Every non-type element the new view can hide, except the view itself, is hidden, so the
        // view starts empty and SetVisibleElementIds decides what shows.
        var elementIds = new FilteredElementCollector(_doc)
            .WhereElementIsNotElementType()
            .Where(x => x.CanBeHidden(view3D))
            .Where(x => !x.Id.Equals(view3D.Id))
            .Select(s => s.Id)
            .ToList();
        // HideElements is skipped for an empty list, and both branches commit.
        if (!elementIds.Any())
        {
            transaction.Commit();
            return view3D;
        }
        view3D.HideElements(elementIds);
        transaction.Commit();
        return view3D;
    }

    /// <summary>
    /// Does nothing when there is no view, the view has been deleted, or ids is null. An empty list
    /// leaves everything hidden.
    /// </summary>
    public void SetVisibleElementIds(IList<ElementId> ids)
    {
        if (_view == null)
            return;
        if (!_view.IsValidObject)
            return;
        if (ids == null)
            return;
        using (var transaction = new Transaction(_doc))
        {
            transaction.Start(Resources.Create3dView);
            // Everything hideable is hidden again first, so elements shown by an earlier call
            // disappear unless they are in ids too.
            var elementIdsToHide1 = new FilteredElementCollector(_doc)
                .WhereElementIsNotElementType()
                .Where(x => x.CanBeHidden(_view))
                .Where(x => !x.Id.Equals(_view.Id))
                .Select(s => s.Id)
                .ToList();
            if (elementIdsToHide1.Any())
                _view.HideElements(elementIdsToHide1);
            // These are the elements that get unhidden below. Invalid ids, ids that do not resolve
            // to a live element, and elements the view cannot hide are dropped.
            var elementIdsToHide2 = ids.Where(x => !x.Equals(ElementId.InvalidElementId)).Select(_doc.GetElement)
                .Where(x => x is { IsValidObject: true }).Where(x => x.CanBeHidden(_view)).Select(s => s.Id)
                .ToList();
            if (elementIdsToHide2.Any())
                _view.UnhideElements(elementIdsToHide2);
            // Transparency 0 makes the shown elements fully opaque, replacing any surface
            // transparency set on them in this view.
            SetTransparency(elementIdsToHide2, 0);
            transaction.Commit();
        }
        // The zoom runs after Commit, and any failure here, including a missing UIView, is
        // ignored.
        try
        {
            _control.UIView.ZoomToFit();
        }
        catch
        {
            // ignored
        }
    }

    /// <summary>
    /// Writes the same surface transparency into each element's existing overrides in the preview
    /// view, keeping its other override settings. It needs an open transaction, which
    /// SetVisibleElementIds provides.
    /// </summary>
    private void SetTransparency(IList<ElementId> idsToHide, int value)
    {
        if (!idsToHide.Any()) return;
        foreach (var id in idsToHide)
        {
            var overrides = _view.GetElementOverrides(id);
            overrides.SetSurfaceTransparency(value);
            _view.SetElementOverrides(id, overrides);
        }
    }

    public void Dispose()
    {
        _control?.Dispose();
    }

    /// <summary>
    /// Ignored when the view is missing or deleted; otherwise the style change gets its own
    /// committed transaction.
    /// </summary>
    public void SetCurrentDisplayStyle(DisplayStyle displayStyle)
    {
        if (_view?.IsValidObject != true) return;
        using var transaction = new Transaction(_doc);
        transaction.Start(Resources.Create3dView);
        _view.DisplayStyle = displayStyle;
        transaction.Commit();
    }
}
