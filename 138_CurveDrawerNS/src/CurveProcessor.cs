using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// A curve taken from a picked edge: shown at once through the drawer's DirectContext preview, and
/// added to the document as one of the drawer's curve shapes when operations are unfrozen.
/// </summary>
internal sealed class CurveProcessor
{
    private readonly UIApplication _uiApplication;
    private readonly Curve _curve;
    private readonly IDirectContextVisualiser _visualiser;

    public CurveProcessor(UIApplication uiApplication, Curve curve)
    {
        _uiApplication = uiApplication;
        _curve = curve;
        _visualiser = ServiceLocator.Get<IDirectContextVisualiser>();
        _visualiser.Visualise(uiApplication);
        _visualiser.Visualise(new List<Curve> { curve });
        _visualiser.Visualise(true);
    }

    /// <summary>
    /// Hides the preview and adds the curve as a curve shape in one transaction.
    /// </summary>
    public void UnfreezeOperations()
    {
        _visualiser.Visualise(false);
        var document = _uiApplication.ActiveUIDocument.Document;
        var manager = ServiceLocator.Get<IDirectShapeManager>();
        using (var transaction = new Transaction(document, nameof(CurveProcessor)))
        {
            transaction.Start();
            manager.UpdateShape(document);
            manager.CreateElement(_curve);
            transaction.Commit();
        }
    }
}
