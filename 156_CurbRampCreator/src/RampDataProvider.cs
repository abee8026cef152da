using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator.Entities;
using CurbRampCreator.Main.Selection;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The contract between the selection filter and the ramp builder: selection state goes in through
/// SetSelection and the point calls, and BuildRamp turns it into geometry.
/// </summary>
internal interface RampDataProvider
{
    void Initialize(UIApplication uiApp);
    void SetCursorPoint(XYZ currentSelectionPoint);
    void AddPoint(XYZ selectionPoint, bool arePointsConnected, double edgeLength, double rampWidth, Curve desiredCurve);
    void Reset();
    DataFromSelection ReceiveDataFromSelection();

    void SetSelection(SelectionManager selectionManager, Reference reference);


    void BuildRamp();
    void ApplyTempData(TempDataFromSelection dataFromSelection);
}
