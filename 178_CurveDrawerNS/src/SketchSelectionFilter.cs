using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

internal sealed class SketchSelectionFilter : ISelectionFilter
{
    #region Fields

    private readonly Autodesk.Revit.DB.Document _rVTDocument;
    private readonly IPluginHost _linearInclination;
    private readonly ElementFilterFactory _planElementsFactory;
    private readonly OffsetCalculator _pickCurveOnSketchPlaneModel;
    private readonly Autodesk.Revit.UI.UIDocument _uIDocument;

    #endregion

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

    /// <summary>
    /// A rejected element still notifies listeners, with an empty list and no scale, so any preview
    /// clears.
    /// </summary>
    public bool AllowElement(Element elem)
    {
        bool allowElement = _planElementsFactory.BoundsCheckerOfElem(elem);

        if (allowElement) { return true; }

        OpNewCurveRequested?.Invoke(new List<Curve>(), null);
        return false;
    }

    public bool AllowReference(Reference refer, XYZ p)
    {
        bool isCurve = _rVTDocument.GetElement(refer).GetGeometryObjectFromReference(refer) is Curve;
        
        // References to non-curve geometry are accepted without notifying listeners.
        if (!isCurve) { return true; }

        double? linear = _linearInclination.Value();
        // Without an inclination value the pick is rejected, and listeners get an empty list.
        if (linear is null)
        {
            OpNewCurveRequested?.Invoke(new List<Curve>(), null);
            return false;
        }

        var curve = _pickCurveOnSketchPlaneModel.PickedCurve(_uIDocument, refer, (double)linear, Cursor.Position);

        // Listeners always get the computed curve, whatever its value, but the reference is
        // accepted only when that curve is not null.
        OpNewCurveRequested?.Invoke(new List<Curve>{curve}, null);
        return curve != null;
    }
    #endregion
}
