/*
 * Face geometry for a slab whose drawing can be changed. The constructor starts with
 * SetState(false), gathers the views, finds the slab element from the reference and records the
 * slab's initial graphic overrides per element id.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

internal sealed partial class GraphicsChanger : FaceGeometry
{
    private readonly Dictionary<ElementId, OverrideGraphicSettings> _initialGraphics;
    private readonly Document _document;
    private readonly IList<View> _views;
    private readonly Element _slab;
    private readonly ElementReference _reference;
    private bool _isApplied;

    public GraphicsChanger(Document document, ElementReference reference)
    {
        _document = document;
        _reference = reference;
        SetState(false);
        _views = GetViews();
        _slab = document.GetElement(reference.GetReference());
        _initialGraphics = GetInitialGraphics(_slab.Id);
    }
}
