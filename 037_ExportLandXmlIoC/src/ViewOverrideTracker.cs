/*
 * Records, for one picked element, the graphic overrides it has in each open 3D, floor-plan and
 * ceiling-plan view, so they can be put back later. The constructor captures the open views first
 * and then reads each view's overrides for the element by view id. MakeCancellations writes those
 * saved overrides back and clears the hidden flag. SetValuesToDefault asks the shared hide/unhide
 * manager to act on the element in all views and sets the flag.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Represents the temporary view changes for the provided <see cref="Element"/> 
/// </summary>
internal sealed class ViewOverrideTracker : PickItem
{
    private readonly Dictionary<ElementId, OverrideGraphicSettings> _prevGraphicSettings;
    private readonly Element _element;
    private readonly Document _document;
    private readonly IList<View> _openViews;
    private readonly SurfaceReference _surfaceReference;
    public ViewOverrideTracker(Document argDocument, SurfaceReference argSurfaceReference)
    {
        _document = argDocument;
        _surfaceReference = argSurfaceReference;
        HideUnhideEvent();
        // _openViews must be filled before GetOpenViewsGraphicOverridesSettings runs, because the
        // snapshot is built from that list.
        _openViews = GetOpenViews();
        // IsValid later tells whether this element is still a valid Revit object.
        _element = argDocument.GetElement(argSurfaceReference.GetReference());
        _prevGraphicSettings = GetOpenViewsGraphicOverridesSettings(_element.Id);
    }

    public SurfaceReference SurfaceReference
    {
        get { return _surfaceReference; }
    }

    private Dictionary<ElementId, OverrideGraphicSettings> GetOpenViewsGraphicOverridesSettings(ElementId whichElementId)
    {
        return _openViews.ToDictionary(view => view.Id, view => view.GetElementOverrides(whichElementId)); ;
    }

    private IList<View> GetOpenViews()
    {
        return new UIDocument(_document).GetOpenUIViews()
            .Select(uIView => uIView.ViewId)
            .Select(viewId => _document.GetElement(viewId))
            .OfType<View>()
            .Where(view => view.ViewType == ViewType.ThreeD || view.ViewType == ViewType.FloorPlan || view.ViewType == ViewType.CeilingPlan)
            .ToList();
    }

    public void SetValuesToDefault()
    {
        ServiceContainer.GetHideUnhideManager().HideUnhideElementForAllViews(_element.Id);
        HideUnhideEvent(true);
    }

    public void MakeCancellations()
    {
        ApplyViewsGraphicSettingsChanges();
        HideUnhideEvent();
    }

    public bool IsValid()
    {
        return _element != null && _element.IsValidObject;
    }

    private void ApplyViewsGraphicSettingsChanges()
    {
        foreach (View view in _openViews)
        {
            // Only views captured at construction are restored, and overrides in views opened
            // later are left as they are.
            if (!_prevGraphicSettings.ContainsKey(view.Id))
                continue;

            OverrideGraphicSettings overrideGraphicSettings = _prevGraphicSettings[view.Id];
            view.SetElementOverrides(_element.Id, overrideGraphicSettings);
        }
    }

    public bool IsEventHidden
    {
        get { return _eventHidden; }
    }

    private bool _eventHidden;
    private void HideUnhideEvent(bool argState = false)
    {
        _eventHidden = argState;
    }
}
