/*
 * Filters interactive picking so that only elements accepted by the plan-element filter, and curve
 * references for which an offset curve can be found, are selectable. Each outcome is reported to
 * subscribed handlers. Revit calls AllowElement and AllowReference as the cursor hovers, so
 * handlers get a fresh curve list on each check, and that list is empty on rejection. The
 * constructor resolves its dependencies from the service locator against the active document.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class SketchSelectionFilter : ISelectionFilter
{
    public SketchSelectionFilter(Autodesk.Revit.UI.UIApplication uiApplication)
    {
        _uIDocument = uiApplication.ActiveUIDocument;
        _rVTDocument = _uIDocument.Document;
        _linearInclination = ServiceLocator.Get<IPluginHost>();
        _planElementsFactory = ServiceLocator.Get<ElementFilterFactory>();
        _pickCurveOnSketchPlaneModel = ServiceLocator.Get<OffsetCalculator>();
    }

    #region Fields

    private readonly Autodesk.Revit.DB.Document _rVTDocument;
    private readonly IPluginHost _linearInclination;
    private readonly ElementFilterFactory _planElementsFactory;
    private readonly OffsetCalculator _pickCurveOnSketchPlaneModel;
    private readonly Autodesk.Revit.UI.UIDocument _uIDocument;

    #endregion

    /// <summary>
    /// Handlers receive the curve list and a value that every call here passes as null.
    /// </summary>
    private System.Action<IList<Curve>, double?> OpNewCurveRequested;

    public void AddCompletedHandler(System.Action<IList<Curve>, double?> handler)
    {
        OpNewCurveRequested += handler;
    }

    public void RemoveCompletedHandler(System.Action<IList<Curve>, double?> handler)
    {
        OpNewCurveRequested -= handler;
    }


    #region Methods

    public bool AllowElement(Element elem)
    {
        bool allowElement = _planElementsFactory.Filter(elem);

        if (allowElement) { return true; }

        // A rejected element notifies handlers with an empty list.
        OpNewCurveRequested?.Invoke(new List<Curve>(), null);
        return false;
    }

    public bool AllowReference(Reference refer, XYZ p)
    {
        bool isCurve = _rVTDocument.GetElement(refer).GetGeometryObjectFromReference(refer) is Curve;
        
        // A reference whose geometry is not a curve is allowed without notifying anyone.
        if (!isCurve) { return true; }

        double? linear = _linearInclination.GetOffsetValue();
        // Without an offset value, handlers get an empty list and the reference is rejected.
        if (linear is null)
        {
            OpNewCurveRequested?.Invoke(new List<Curve>(), null);
            return false;
        }

        // The offset curve is located using the current screen position of the cursor.
        var curve = _pickCurveOnSketchPlaneModel.FindOffsetCurve(_uIDocument, refer, (double)linear, Cursor.Position);

        // The list may hold a null curve, and the reference is allowed only when a curve was
        // found.
        OpNewCurveRequested?.Invoke(new List<Curve>{curve}, null);
        return curve != null;
    }
    #endregion
}
