/*
 * Abstract base for Revit dynamic model updaters. The constructor forms the id from the add-in id
 * and GetUpdaterGuid, Register adds the updater with one trigger, and subclasses supply the
 * filter, change type and Execute.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal abstract partial class TopographyUpdater : IUpdater
{
    protected readonly UpdaterId updaterId;
    protected ElementFilter elementFilter;
    protected ChangeType changeType;
    protected bool enabled;

    public abstract global::Controls.UpdaterKind Type { get; }
    public abstract void Execute(UpdaterData data);
    public abstract ChangePriority GetChangePriority();
    public abstract string GetAdditionalInformation();

    public TopographyUpdater(UIControlledApplication app)
    {
        updaterId = new UpdaterId(app.ActiveAddInId, GetUpdaterGuid());
    }

    public void Register()
    {
        UpdaterRegistry.RegisterUpdater(this, true);
        // The trigger uses elementFilter and changeType as they stand at this call, so subclasses
        // must set them before calling Register.
        UpdaterRegistry.AddTrigger(updaterId, elementFilter, changeType);
    }

    public void Unregister()
    {
        UpdaterRegistry.UnregisterUpdater(updaterId);
    }

    public UpdaterId GetUpdaterId() => updaterId;

    public virtual string GetUpdaterName() => "Updater Name";

    protected bool IsEnabled()
    {
        return enabled;
    }

    public virtual void SetEnabled(bool value)
    {
        // This only stores the flag; Execute implementations read it through IsEnabled.
        enabled = value;
    }
}
