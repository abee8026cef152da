/*
 * A dynamic model updater that, while armed, records the id of the first legend view added to a
 * document and then turns itself off. RegisterUpdater builds the updater id, hooks the
 * sync-with-central start and finish events, and triggers on any element added in the views
 * category. Arm clears the stored id and enables the updater; Disarm only disables it. GetInstance
 * hands out one lazily created shared instance, through which the command handler arms the updater
 * and later reads the id.
 */
using System;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

internal sealed class LegendElementUpdater
    : IUpdater
{
    private readonly Guid _guid = new Guid("B60B4F56-19B0-471A-A13E-FB152BDA388E");
    private bool _active;
    private UpdaterId _updaterId;
    private bool _syncWithCentral;
    private static LegendElementUpdater _instance;
    /// <summary>
    /// Null until the first Arm. After Arm it holds InvalidElementId until a legend view is caught.
    /// </summary>
    private ElementId _activeRangeLengeDraftingViewId;

    public LegendElementUpdater()
    {
        this._active = false;
        this._syncWithCentral = false;
    }

    public ElementId GetViewElementId()
    {
        return this._activeRangeLengeDraftingViewId;
    }

    private void SetActiveRangeLengeDraftingViewId(ElementId value)
    {
        this._activeRangeLengeDraftingViewId = value;
    }


    public void RegisterUpdater(UIControlledApplication application)
    {
        // The add-in id plus the fixed GUID form the UpdaterId that the trigger below is attached
        // to.
        this._updaterId = new UpdaterId(application.ActiveAddInId, _guid);
        application.ControlledApplication.DocumentSynchronizingWithCentral += OnStartedSync;
        application.ControlledApplication.DocumentSynchronizedWithCentral += OnFinishedSync;

        UpdaterRegistry.RegisterUpdater(this, isOptional: true);
        UpdaterRegistry.AddTrigger(
            this._updaterId,
            new ElementCategoryFilter(BuiltInCategory.OST_Views),
            Element.GetChangeTypeElementAddition());
    }

    private void OnFinishedSync(object sender, DocumentSynchronizedWithCentralEventArgs e)
    {
        this._syncWithCentral = false;
    }

    private void OnStartedSync(object sender, DocumentSynchronizingWithCentralEventArgs e)
    {
        this._syncWithCentral = true;
    }

    public void Arm()
    {
        this.SetActiveRangeLengeDraftingViewId(ElementId.InvalidElementId);
        this._active = true;
    }

    public void Disarm()
    {
        this._active = false;
    }


    public void Execute(UpdaterData data)
    {
        // When the updater is not armed, or a synchronization with central is running between the
        // two sync events, additions are ignored and no id is recorded.
        if (!this._active || this._syncWithCentral)
        {
            return;
        }

        var document = data.GetDocument();

        var addedRangeLegendView = data.GetAddedElementIds()
            .Select(document.GetElement)
            .OfType<View>()
            .FirstOrDefault(this.IsLegendView);

        if (addedRangeLegendView == null)
        {
            return;
        }

        this.SetActiveRangeLengeDraftingViewId(addedRangeLegendView.Id);
        // Disabling after the first hit keeps legend views added later from replacing the recorded
        // id.
        this._active = false;
    }

    private bool IsLegendView(View view)
    {
        return view.ViewType.Equals(ViewType.Legend);
    }


    public UpdaterId GetUpdaterId()
    {
        return this._updaterId;
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.Views;
    }

    public string GetUpdaterName()
    {
        return "RangelegendReload";
    }

    public string GetAdditionalInformation()
    {
        return "This Updater triger with Reload Range Legend";
    }


    public static LegendElementUpdater GetInstance()
    {
        if (_instance == null)
        {
            _instance = new LegendElementUpdater();
        }
        return _instance;
    }
}
