/*
 * Runs as a Revit external event handler that keeps asking the user to pick points on elements,
 * discarding each pick, until they cancel.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace InsertCivilData.Entities.PreviewCreatorNS;

public class BlocksSelectionHandler : IExternalEventHandler
{
    private Document _doc;
    private UIDocument _uidoc;

    public BlocksSelectionHandler()
    {

    }

    public void Execute(UIApplication uiapp)
    {
        _uidoc = uiapp.ActiveUIDocument;
        _doc = _uidoc.Document;
        try
        {
            // Only cancelling the pick ends this loop, through the OperationCanceledException
            // caught below.
            while (true)
            {
                _uidoc.Selection.PickObject(ObjectType.PointOnElement);
            }
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
        }
    }

    public string GetName()
    {
        return "R2023Load IxmeNia";
    }

}
