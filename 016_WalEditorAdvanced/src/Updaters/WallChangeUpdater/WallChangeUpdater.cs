/*
 * A Revit updater that reacts to wall changes. After several early exits it groups the modified
 * walls with their family instances and hands the groups to MetamorphoseRunner. Two application
 * events keep a flag that is true while the model synchronizes with central, and the validator
 * receives that flag.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using WalEditorAdvanced.Common;
using WalEditorAdvanced.IoC;
using WalEditorAdvancedData;
using WalEditorAdvancedServices;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater;

internal class WallChangeUpdater : IUpdater
{
    private readonly UpdaterId updaterId;
    /// <summary>
    /// This is true between the synchronizing and synchronized events and is read only by the
    /// validator call in Execute.
    /// </summary>
    private bool isSynchronization;

    #region методы обработки событий

    /// <summary>Обработчик события Синхронизации модели.</summary>
    private void Application_DocumentSynchronizingWithCentral(object sender,
        DocumentSynchronizingWithCentralEventArgs e)
    {
        isSynchronization = true;
    }

    /// <summary>Обработчик события Синхронизации модели.</summary>
    private void Application_DocumentSynchronizedWithCentral(object sender,
        DocumentSynchronizedWithCentralEventArgs e)
    {
        isSynchronization = false;
    }

    #endregion

    #region конструкторы класса

    public WallChangeUpdater(UIControlledApplication app)
    {
        // Revit matches registered triggers to this id, so the Guid must stay fixed.
        updaterId = new UpdaterId(app.ActiveAddInId, new Guid("d0d10f44-5126-4668-b353-ebd31abe3939"));

        app.ControlledApplication.DocumentSynchronizingWithCentral += Application_DocumentSynchronizingWithCentral;
        app.ControlledApplication.DocumentSynchronizedWithCentral += Application_DocumentSynchronizedWithCentral;
    }

    #endregion

    #region методы IUpdater

    public void Execute(UpdaterData data)
    {
        if (NeedRebuilWalls.bNeedRebuilWalls) return;

        var document = data.GetDocument();

        try
        {
            if (document.ActiveView == null) return;
            // The runners stop this controller while a rebuild is pending, so changes made during
            // that time are ignored here.
            if (Transmitter.listUpdaterController.GetState(document) == UpdaterState.Stopped) return;
        }
        catch (Exception ex)
        {
            ex.ToString();
            return;
        }

        if (!IoCContainer.UpdaterModifiedDataValidator.isValidData(data, isSynchronization)) return;

        var app = new UIApplication(data.GetDocument().Application);

        // All modified ids are passed on; the handler keeps only walls, and the groups stay empty
        // when those walls host no family instances.
        var modifiedId = data.GetModifiedElementIds().ToList();
        WallChangeUpdaterHandler.Run(data.GetDocument(), modifiedId, out var groups);
        MetamorphoseRunner.Run(app, document, groups);
    }

    public UpdaterId GetUpdaterId()
    {
        return updaterId;
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.FloorsRoofsStructuralWalls;
    }

    public string GetUpdaterName()
    {
        return "Advancned Wall Updater";
    }

    public string GetAdditionalInformation()
    {
        return "Метамоорфоза стен при преремещении, вращении, ищменении радиуса.";
    }

    #endregion
}
