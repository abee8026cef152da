using System.Linq;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.InterfaceManagerNS;

namespace InsertCivilData.Entities.PreviewCreatorNS;

/// <summary>
/// Owns a dedicated isometric 3D view and the preview control that shows it. Dispose releases the
/// control only; the view stays in the document.
/// </summary>
internal class PreviewCreator : IPreviewCreator
{
    private readonly IInterfaceManager _interfaceManager;
    
    private Autodesk.Revit.UI.PreviewControl _control;
    private Autodesk.Revit.DB.Document _doc;
    private View3D _view;

    public PreviewCreator(IInterfaceManager interfaceManager)
    {
        _interfaceManager = interfaceManager;
    }

    public System.Windows.Controls.UserControl Init(Autodesk.Revit.UI.UIApplication uiApplication)
    {
        InitVariables(uiApplication);

        // Returns null when no 3D view family type exists, and the caller must handle that.
        _view = CreateNew3DView();
        if (_view == null)
            return null;

        _control = new Autodesk.Revit.UI.PreviewControl(_doc, _view.Id);
        // Zooming only works once the control is loaded, because UIView is not ready before that.
        _control.Loaded += (sender, e) => { _control.UIView.ZoomToFit(); };

        return _control;
    }

    private void InitVariables(Autodesk.Revit.UI.UIApplication uiApplication)
    {
        _doc = uiApplication.ActiveUIDocument.Document;
    }
    
    private View3D CreateNew3DView()
    {
        using (Transaction f = new Transaction(_doc))
        {
            f.Start("Insert Civil Data - Create new 3D preview");

            ViewFamilyType viewFamilyType = new FilteredElementCollector(_doc).OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>().FirstOrDefault(x =>
                    x.ViewFamily.Equals(ViewFamily.ThreeDimensional));

            // Returning inside the using block disposes the started transaction without committing
            // it, so nothing is created.
            if (viewFamilyType == null)
                return null;

            View3D newView3D = View3D.CreateIsometric(_doc, viewFamilyType.Id);
            _interfaceManager.TurnOnAllCategories(newView3D);
            _interfaceManager.TurnOffTopoTriangulation(newView3D);
            _interfaceManager.MakeVisibleAllWorksets(newView3D);

            newView3D.DisplayStyle = Autodesk.Revit.DB.DisplayStyle.Shading;
            // Isolating an empty list and making it permanent hides everything, so the preview
            // starts blank until SetVisibleElementIds runs.
            newView3D.IsolateElementsTemporary(new System.Collections.Generic.List<ElementId>());
            newView3D.ConvertTemporaryHideIsolateToPermanent();
            f.Commit();

            return newView3D;
        }
    }

    public void SetVisibleElementIds(System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> ids)
    {
        if (_view == null)
            return;

        if (!_view.IsValidObject)
            return;

        if (ids == null)
            return;

        using (Transaction f = new Transaction(_doc))
        {
            f.Start("Other - Isolate civil data elements by interface");

            // Ids that no longer resolve to a valid element are dropped before isolation.
            var visibleIds = ids.Select(_doc.GetElement).Where(IsValidElem).Select(s => s.Id).ToList();
            // Elements that were permanently hidden must be unhidden first, or isolating them
            // would still leave them invisible.
            var hiddenIds = visibleIds.Select(s => _doc.GetElement(s))
                .Where(x => x.CanBeHidden(_view))
                .Where(x => x.IsHidden(_view))
                .Select(s => s.Id).ToList();

            if (hiddenIds.Any())
                _view.UnhideElements(hiddenIds);

            _view.IsolateElementsTemporary(visibleIds);
            _view.ConvertTemporaryHideIsolateToPermanent();

            // A value of 0 makes the visible elements fully opaque, which clears any transparency
            // override set earlier.
            SetTransparency(visibleIds, 0);
            f.Commit();
        }
        // Zoom failures are swallowed so that a preview that is not ready cannot break the
        // committed change.
        try
        {
            _control.UIView.ZoomToFit();
        }
        catch
        {
        }
    }

    private bool IsValidElem(Autodesk.Revit.DB.Element elem)
    {
        return elem != null && elem.IsValidObject;
    }

    private void SetTransparency(System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> idsToHide, int value)
    {
        if(!(idsToHide.Any()))
            return;
        
        foreach (var id in idsToHide)
        {
            var settings = _view.GetElementOverrides(id);
            settings.SetSurfaceTransparency(value); 
            _view.SetElementOverrides(id, settings);
        }
    }

    public void Dispose()
    {
        _control?.Dispose();
    }

    public void SetCurrentDisplayStyle(Autodesk.Revit.DB.DisplayStyle displayStyle)
    {
        if (!(_view?.IsValidObject ?? false))
            return;
        
        using (Transaction f = new Transaction(_doc))
        {
            f.Start("Insert Civil Data - Set display style");
            _view.DisplayStyle = displayStyle;
            f.Commit();
        }
    }
}
