/*
 * Runs one point-adding action on the active document. Points picked through the point source are
 * turned into topo points by the profile builder and then added by the polyline builder inside one
 * transaction. Apply keeps this order and caches the active UIDocument and Document for the later
 * steps.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#endregion

internal sealed class PointEditCommand : IActionApplier
{
    private readonly IPointSource _freeFormExtractor;
    private readonly IProfileBuilder _inheritedProvider;
    private readonly IPolylineBuilder _maker;
    private Autodesk.Revit.UI.UIDocument _uiDocument;
    private Document _document;

    public PointEditCommand(IPointSource freeFormExtractor, IProfileBuilder inheritedProvider, IPolylineBuilder maker)
    {
        _freeFormExtractor = freeFormExtractor;
        _inheritedProvider = inheritedProvider;
        _maker = maker;
    }

    public void Apply(UIApplication uiApplication)
    {
        SetActiveEntities(uiApplication);

        IList<XYZ> freeForm = TryExtractFreeForm(uiApplication);

        // The creating handler is disabled right after picking and before the point count is
        // checked, so it is turned off even when the action stops at the next line.
        DisableExternalStatus();

        // A null list or fewer than three points ends the action before any transaction starts.
        if (!IsAcceptable(freeForm)) return;

        IList<ITopoPoint> inheritedTopoInfos = TryFindInherited(freeForm);

        AcceptTopoIfCan(inheritedTopoInfos);
    }

    private void SetActiveEntities(UIApplication uiApplication)
    {
        _uiDocument = uiApplication.ActiveUIDocument;
        _document = uiApplication.ActiveUIDocument.Document;
    }

    private void DisableExternalStatus()
    {
        ServiceLocator.CreatingHandler().Disable();
    }

    private bool IsAcceptable(IList<XYZ> freeForm)
    {
        return freeForm != null && freeForm.Count > 2;
    }

    private IList<XYZ> TryExtractFreeForm(UIApplication uiApplication)
    {
        return _freeFormExtractor.PickPoints(uiApplication);
    }

    private IList<ITopoPoint> TryFindInherited(IList<XYZ> freeForm)
    {
        return _inheritedProvider.BuildProfiles(_uiDocument, freeForm);
    }

    /// <summary>
    /// Commit is reached only if AddPoints returns; the finally block disposes the transaction on
    /// both paths.
    /// </summary>
    private void AcceptTopoIfCan(IList<ITopoPoint> inheritedTopoInfos)
    {
        Transaction transaction = new Transaction(_document);
        try
        {
            transaction.Start("Hello from MultiTool");
            _maker.AddPoints(inheritedTopoInfos.ToList());
            transaction.Commit();
        }
        finally
        {
            transaction?.Dispose();
        }
    }
}
