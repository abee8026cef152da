/*
 * Picks a Reference in the active document. Initialize must run first to store the application and
 * document handles. PickReference resets the reference manager, then either picks directly or
 * creates temporary elements in a transaction, picks among them and rolls the transaction back so
 * they are not kept. The view state is saved before that rollback and restored after it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ReferencePicker : IReferenceSource
{
    private readonly IReferenceManager _referenceManager;
    private readonly IViewNavigator _viewNavigator;
    private readonly ISelectionFilterFactory _selectionFilterFactory;
    /// <summary>
    /// Set by Initialize; null until then.
    /// </summary>
    private UIApplication _uiapp;
    private Document _doc;
    private UIDocument _uiDoc;

    public ReferencePicker(
        IReferenceManager referenceManager,
        IViewNavigator viewNavigator,
        ISelectionFilterFactory selectionFilterFactory)
    {
        _referenceManager = referenceManager;
        _viewNavigator = viewNavigator;
        _selectionFilterFactory = selectionFilterFactory;
    }

    public void Initialize(UIApplication uiapp)
    {
        _uiapp = uiapp;
        _doc = uiapp.ActiveUIDocument.Document;
        _uiDoc = uiapp.ActiveUIDocument;
    }

    /// <summary>
    /// Temporary elements exist only inside t, so the returned reference was picked from elements
    /// that are removed by the rollback.
    /// </summary>
    public Reference PickReference()
    {
        resetReferences();
        if (!requiresTemporaryElements())
        {
            return pickDirectly();
        }

        var t = new Transaction(_doc);
        try
        {
            t.Start(StringResolver.Lookup2(-1193619683));
            var elementIds = createTemporaryElements();
            var reference = pickFromElements(elementIds);
            _viewNavigator.Save(_uiDoc);
            t.RollBack();
            _viewNavigator.Restore();
            return reference;
        }
        finally
        {
            t.Dispose();
        }
    }

    private Reference resolveReference(Reference reference)
    {
        // Looks the reference up again by its element id through the reference manager.
        return _referenceManager.GetReference(reference.ElementId);
    }

    private IList<ElementId> createTemporaryElements()
    {
        var elementIds = _referenceManager.CreateTemporaryElements();
        // Regenerate gives the new elements geometry before they are offered for picking.
        _doc.Regenerate();
        return elementIds;
    }

    private bool requiresTemporaryElements()
    {
        return _referenceManager.RequiresTemporaryElements();
    }

    private void resetReferences()
    {
        _referenceManager.Reset();
    }
}
