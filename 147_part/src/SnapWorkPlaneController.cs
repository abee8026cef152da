/*
 * Drives the snap-work-plane command and the add-in's start-up and shutdown. A run first loads the
 * elevation list. Inside one transaction group it then gets a point or reuses a saved elevation,
 * records the view's current sketch plane for restoring, and sets a new horizontal plane through
 * that point. On success the group is merged into one undo step, a model-line command is posted
 * and the restore manager is raised; on cancel the group is rolled back. Licence calls bracket the
 * picking: Cancel when nothing is picked, otherwise Run before the plane is set and Finish after
 * it.
 */
using System;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LicenseManager;
using SnapSketchPlan.Common;
using SnapSketchPlan.Entities.MultilangManagerNS;
using SnapSketchPlan.Entities.PointsSelectorNS;
using SnapSketchPlan.Entities.PointsSelectorNS.LoadFamilyPointSelectorNS.Updater;
using SnapSketchPlan.Entities.ReferencePlaneCreatorNS;
using SnapSketchPlan.Entities.RestoreManagerNS;
using SnapSketchPlan.Entities.ModelLineCreatorNS;
using SnapSketchPlan.Services;

internal sealed class SnapWorkPlaneController : IRevitApplicationFacade
{
    private readonly IPointsSelector _pointSelector;
    private readonly IReferencePlaneCreator _referencePlaneCreator;
    private readonly IModelLineCreator _modelLineCreator;
    private readonly IRestoreManager _restoreManager;
    private readonly IFamilyInsertUpdaer _loadFamilyUpdater;
    private readonly ILocalizationService _multiLangManager;
    private readonly IOptionsDialogHost _revitCompatibilityFacede;
    private readonly IElevationItemProvider _elevationListProvider;

    public SnapWorkPlaneController(IPointsSelector pointSelector, IReferencePlaneCreator referencePlaneCreator, 
        IModelLineCreator modelLineCreator, IRestoreManager restoreManager, 
        IFamilyInsertUpdaer loadFamilyUpdater, ILocalizationService multiLangManager, 
        IOptionsDialogHost revitCompatibilityFacede, IElevationItemProvider elevationListProvider)
    {
        _pointSelector = pointSelector;
        _referencePlaneCreator = referencePlaneCreator;
        _modelLineCreator = modelLineCreator;
        _restoreManager = restoreManager;
        _loadFamilyUpdater = loadFamilyUpdater;
        _multiLangManager = multiLangManager;
        _revitCompatibilityFacede = revitCompatibilityFacede;
        _elevationListProvider = elevationListProvider;
    }


    /// <summary>
    /// Items are loaded before any point is picked, so the elevation list reflects this document.
    /// </summary>
    public void SnapSketchPlan(UIApplication uiApp)
    {
        var doc = uiApp.ActiveUIDocument.Document;

        _elevationListProvider.Load(doc);


        using var transactionGroup = new TransactionGroup(doc);

        transactionGroup.Start(_multiLangManager.Translate2(MultiLangKey.TransactGrSnapWorkPlaneText));

        if (GetPointAndSetPlane(uiApp))
        {
            // Assimilate merges the inner transactions into a single undo entry.
            transactionGroup.Assimilate();
        }
        else
        {
            // Rolls back only if the group is still open.
            if (transactionGroup.GetStatus().Equals(TransactionStatus.Started))
                transactionGroup.RollBack();

            return;
        }

        // Reached only after the plane has been set successfully.
        _modelLineCreator.PostCommand(uiApp);

        _restoreManager.Raise();
    }

    /// <summary>
    /// Registers the family-insert updater at start-up; Finish removes that same registration.
    /// </summary>
    public void Start(UIControlledApplication uiControlledApplication)
    {
        _revitCompatibilityFacede.OnStartup(uiControlledApplication);

        InitMultiLanguage();
        RegisterDockablePaneUpdater(uiControlledApplication);
    }

    private void InitMultiLanguage()
    {
        _multiLangManager.Initialize();
    }

    public void Finish()
    {
        UnRegisterDockablePaneUpdater();
    }



    private void UnRegisterDockablePaneUpdater()
    {
        _loadFamilyUpdater.UnRegister();
    }

    private void RegisterDockablePaneUpdater(UIControlledApplication uiControlledApplication)
    {
        _loadFamilyUpdater.Register(uiControlledApplication);
    }

    private bool GetPointAndSetPlane(UIApplication uiApp)
    {

        // When an elevation was saved, the plane is placed at that height above the origin and no
        // point is picked.
        var elevationNullable = _restoreManager.GetSavedElevationAnnReset();

       XYZ outPoint = elevationNullable == null
           ? _pointSelector.GetPoint(uiApp)
           : new XYZ(0, 0, elevationNullable.Value); 

        // A null point means picking was abandoned, so the dialog host is told to finish and the
        // licence run is cancelled.
        if (outPoint is null)
        {
            _revitCompatibilityFacede.AdditionalFinish();
            EnvLicenseManagerProvider.GetInstance().Cancel(uiApp, Assembly.GetExecutingAssembly().Location);
            return false;
        }

        EnvLicenseManagerProvider.GetInstance().Run(uiApp, Assembly.GetExecutingAssembly().Location);

        View? startView = uiApp.ActiveUIDocument.ActiveGraphicalView;



        // Captured before CreateAndSet replaces the view's sketch plane, so the restore manager
        // keeps the original plane.
        SketchPlane? oldSketchPlane = startView.SketchPlane;

        _restoreManager.Create(startView, oldSketchPlane);
        _referencePlaneCreator.CreateAndSet(outPoint, startView);

        // Passes the new plane's height to the dialog host before activating it.
        _revitCompatibilityFacede.OnUpdate(uiApp, outPoint.Z);
        _revitCompatibilityFacede.Activate();

        EnvLicenseManagerProvider.GetInstance().Finish(uiApp, Assembly.GetExecutingAssembly().Location);
        return true;
    }

}
