/*
 * Runs a preview-and-apply loop for a profile. Invoke resets state and dispatches on the active
 * document's command until a handler returns true. PreviewProfile builds curves inside a
 * transaction that is rolled back, and only the curve list survives in the preview field.
 * ApplyProfile sets the boundary from that list and rebuilds the curve index. View navigation sets
 * the command to Exit, so the next pass ends the loop.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <inheritdoc />
internal sealed class ViewNavigationCommand : IPostLoad
{
    private readonly IViewController _viewController;
    private readonly IProfileEditor _profileEditor;
    private readonly ICurveIndex _curveIndex;
    private readonly IShutdown _shutdown;
    private readonly IToolContext _toolContext;
    private readonly IViewNavigator _viewNavigator;
    private readonly IGeometryOperations _geometryOperations;
    private readonly IOptionsHolder _optionsHolder;
    private Document _document;
    private UIApplication _uiApplication;
    /// <summary>
    /// Curves from the latest preview. The field is null until PreviewProfile has run, and each
    /// ApplyProfile reuses the list.
    /// </summary>
    private IList<Curve> preview;

    public ViewNavigationCommand(
        IViewController viewController, IProfileEditor profileEditor,
        ICurveIndex curveIndex, IShutdown shutdown, IToolContext toolContext,
        IViewNavigator viewNavigator, IGeometryOperations geometryOperations, IOptionsHolder optionsHolder)
    {
        _viewController = viewController;
        _profileEditor = profileEditor;
        _curveIndex = curveIndex;
        _shutdown = shutdown;
        _toolContext = toolContext;
        _viewNavigator = viewNavigator;
        _geometryOperations = geometryOperations;
        _optionsHolder = optionsHolder;
    }

    /// <inheritdoc />
    public void Invoke(UIApplication app)
    {
        InitAppValues(app);

        // The loop body is empty; all work happens in HandleExportMode, repeated until it returns
        // true.
        do { } while (!HandleExportMode());
    }

    /// <summary>
    /// Exit, Cancel, Close and any unlisted command end the loop; the other commands return false.
    /// </summary>
    private bool HandleExportMode()
    {
        switch (ServiceContainer.GetActiveUIDocument().GetCommand())
        {
            case CommandId.PreviewProfile:
                return HandleViewChange();
            case CommandId.PreviousView:
                return HandlePreviousView();
            case CommandId.NextView:
                return HandleNextView();
            case CommandId.ApplyProfile:
                return HandleApply();
            case CommandId.Exit:
            case CommandId.Cancel:
            case CommandId.Close:
                return true;
            case CommandId.Reset:
                ResetGeometry();
                return false;
            default:
                return true;
        }
    }

    private void ResetGeometry()
    {
        _geometryOperations.OnIdle(0d);
        _optionsHolder.ResetOptions();
        _toolContext.ApplyState(CommandId.PreviewProfile);
    }

    /// <summary>
    /// The next command is taken from the shutdown service when it has one, otherwise it is
    /// PreviewProfile, and it is applied before the boundary is tried. If the boundary fails, only
    /// the options are reset and the index is not rebuilt.
    /// </summary>
    private bool HandleApply()
    {
        CommandId newCommand = _shutdown.HasNextCommand() ? _shutdown.GetNextCommand() : CommandId.PreviewProfile;

        _toolContext.ApplyState(newCommand);

        if (!_profileEditor.TrySetBoundary(preview, true))
        {
            _optionsHolder.ResetOptions();
            return false;
        }

        RebuildCurveIndex();
        _viewController.ShowView();

        return false;
    }

    /// <summary>
    /// Options are hidden while Shutdown produces the curves. Rolling back then discards its model
    /// changes but keeps the curve list and the saved view state, and the options are shown, saved
    /// and the view restored afterwards.
    /// </summary>
    private bool HandleViewChange()
    {
        using (Transaction transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193611221));

            _optionsHolder.SetHidden(true);
            _shutdown.Shutdown(_uiApplication);
            preview = _shutdown.GetCurves();
            _viewNavigator.Save(_uiApplication.ActiveUIDocument);
            transaction.RollBack();

            _optionsHolder.SetHidden(false);
            _optionsHolder.SaveOptions();
            _viewNavigator.Restore();
        }

        return false;
    }

    private void RebuildCurveIndex()
    {
        using (Transaction transaction = new Transaction(_document))
        {
            transaction.Start(StringResolver.Lookup2(-1193621079));
            _curveIndex.Rebuild();
            transaction.Commit();
        }
    }

    /// <summary>
    /// Main mode goes to Start and the command to Exit before the view changes, so the next pass
    /// ends the loop.
    /// </summary>
    private bool HandlePreviousView()
    {
        _toolContext.MainMode = MainMode.Start;
        ServiceContainer.GetActiveUIDocument().ApplyState(CommandId.Exit);
        _viewController.ShowPreviousView();
        return false;
    }

    private bool HandleNextView()
    {
        _toolContext.MainMode = MainMode.Start;
        ServiceContainer.GetActiveUIDocument().ApplyState(CommandId.Exit);
        _viewController.ShowNextView();
        return false;
    }

    /// <summary>
    /// The command is set to PreviewProfile, so the first pass of the loop builds a preview.
    /// </summary>
    private void InitAppValues(UIApplication app)
    {
        // Заполняем данные
        _document = app.ActiveUIDocument.Document;

        // Сброс данных
        ServiceContainer.GetActiveUIDocument().ApplyState(PickState.None);
        ServiceContainer.GetActiveUIDocument().ApplyState(ToolStatus.Ready);
        ServiceContainer.GetActiveUIDocument().ApplyState(CommandId.PreviewProfile);

        _uiApplication = app;
        _geometryOperations.Initialize(app);
        _geometryOperations.OnIdle(0d);
        _optionsHolder.ResetOptions();
    }
}
