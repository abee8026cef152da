/*
 * Builds a Revit preview control that shows a dedicated isometric 3D view in which only a chosen
 * set of elements stays visible. CreateView must run first: it stores the active document, creates
 * the view inside its own transaction using settings from the ViewConfigurator, and wraps the view
 * in a PreviewControl. SetElements and SetDisplayStyle then change that same view in their own
 * transactions. Both return silently if the view was never created or is no longer valid. Reset
 * disposes only the control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class ElementIsolationPreview : IViewController
{
    /// <summary>
    /// Supplies hidden categories, view setup and display style, all applied once while the preview
    /// view is created.
    /// </summary>
    private readonly ViewConfigurator _observer;
    private PreviewControl _control;
    private Document _document;
    private View3D _isolatedView;

    public ElementIsolationPreview(ViewConfigurator observer)
    {
        _observer = observer;
    }

    public UserControl CreateView(UIApplication uiApp)
    {
        InitView(uiApp);

        _isolatedView = CreateIsolatedView();
        // Null when the document has no 3D view family type; the caller then gets no control.
        if (_isolatedView is null)
        {
            return null;
        }
        _control = new PreviewControl(_document, _isolatedView.Id);
        _control.Loaded += Control_Loaded;
        return _control;
    }
    private void InitView(UIApplication uiApp)
    {
        _document = uiApp.ActiveUIDocument.Document;
    }
    private View3D CreateIsolatedView()
    {
        using (var trans = new Transaction(_document))
        {
            trans.Start("Create isolated view");

            var type = new FilteredElementCollector(_document)
                .OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>()
                .FirstOrDefault(x => x.ViewFamily == ViewFamily.ThreeDimensional);
            if (type is null)
            {
                // Returning inside the using block disposes the started transaction without
                // committing it.
                return null;
            }
            var view = View3D.CreateIsometric(_document, type.Id);

            _observer.OnHideCategory(view);

            _observer.OnViewInitialized(view);
            _observer.OnDisplayStyleChanged(view);

            // Set after the observer calls, so Shading replaces whatever display style they
            // applied.
            view.DisplayStyle = DisplayStyle.Shading;

            // The isolation is made permanent before any elements are chosen, so the preview does
            // not depend on temporary hide/isolate mode.
            view.IsolateElementsTemporary(new List<ElementId>());
            view.ConvertTemporaryHideIsolateToPermanent();

            trans.Commit();
            return view;
        }
    }

    public void SetElements(IList<ElementId> items)
    {
        if (_isolatedView is null)
        {
            return;
        }
        if (!_isolatedView.IsValidObject)
        {
            return;
        }

        if (items is null)
        {
            return;
        }

        using (var trans = new Transaction(_document))
        {
            trans.Start("Change isolated view elements");

            // Ids that resolve to no element or to an invalid element are dropped.
            var isolateIds = items
                .Select(_document.GetElement)
                .Where(CheckElementIsolated)
                .Select(x => x.Id)
                .ToList();

            // Elements already hidden in this view, for example by an earlier call's permanent
            // isolation, are unhidden first so the new isolation can show them; elements that
            // cannot be hidden are skipped.
            var hideIds = isolateIds
                .Select(GetElementById)
                .Where(CheckElementCanBeHidden)
                .Where(CheckElementCurrentlyHidden)
                .Select(x => x.Id)
                .ToList();

            if (hideIds.Any())
            {
                _isolatedView.UnhideElements(hideIds);
            }

            _isolatedView.IsolateElementsTemporary(isolateIds);
            _isolatedView.ConvertTemporaryHideIsolateToPermanent();

            // Transparency 0 makes every isolated element fully opaque, replacing any earlier
            // surface transparency override.
            SetElementsTransparency(isolateIds, 0);

            trans.Commit();
        }

        try { _control.UIView.ZoomToFit(); }
        catch (Exception) { /* это не страшно */ }
    }

    private bool CheckElementIsolated(Element element)
    {
        return element != null && element.IsValidObject;
    }
    private void SetElementsTransparency(IList<ElementId> ids, int transparency)
    {
        // An empty id list leaves the overrides untouched.
        if (!ids.Any())
        {
            return;
        }

        foreach (var id in ids)
        {
            var graphicSettings = _isolatedView.GetElementOverrides(id);
            graphicSettings.SetSurfaceTransparency(transparency);
            _isolatedView.SetElementOverrides(id, graphicSettings);
        }
    }

    public void Reset()
    {
        // Disposes the control only; the created 3D view stays in the document.
        _control?.Dispose();
    }

    public void SetDisplayStyle(DisplayStyle displayStyle)
    {
        if (!(_isolatedView?.IsValidObject ?? false))
        {
            return;
        }

        using (var trans = new Transaction(_document))
        {
            trans.Start("Change display style");
            _isolatedView.DisplayStyle = displayStyle;
            trans.Commit();
        }
    }

    private void Control_Loaded(object sender, RoutedEventArgs e)
    {
        // Fits the view once the control first appears.
        _control.UIView.ZoomToFit();
    }

    private Element GetElementById(ElementId id)
    {
        return _document.GetElement(id);
    }
    private bool CheckElementCanBeHidden(Element element)
    {
        return element.CanBeHidden(_isolatedView);
    }
    private bool CheckElementCurrentlyHidden(Element element)
    {
        return element.IsHidden(_isolatedView);
    }
}
