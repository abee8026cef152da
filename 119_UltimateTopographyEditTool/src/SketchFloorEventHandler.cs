/*
 * Links a sketched floor after creation, across two external-event cycles. Apply creates the
 * ExternalEvent, and ApplyTo stores the name holder, resets the stage and raises the event. The
 * first Execute only advances the stage and raises again. The second Execute, in a later cycle,
 * disables the sketch floor creation updater, reads the created element id from the registrar and
 * links it to the stored name holder.
 */
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed class SketchFloorEventHandler : Autodesk.Revit.UI.IExternalEventHandler, IPropertyApplier
{
	private readonly IUpdaterRegistrar updaterRegistrar;

	private readonly IElementLinker4 elementLinker;

	private Autodesk.Revit.UI.ExternalEvent externalEvent;

	private int stage;

	private NameHolder nameHolder;

	public SketchFloorEventHandler(IUpdaterRegistrar updaterRegistrar, IElementLinker4 elementLinker)
	{
		this.updaterRegistrar = updaterRegistrar;
		this.elementLinker = elementLinker;
	}

	public void Execute(Autodesk.Revit.UI.UIApplication application)
	{
		switch (stage)
		{
		case 0:
			stage = 1;
			externalEvent.Raise();
			break;
		case 1:
			stage = 0;
			CompleteCreation();
			break;
		}
	}

	private void CompleteCreation()
	{
		DisableUpdater();
		Autodesk.Revit.DB.ElementId elementId = GetCreatedElementId();
		elementLinker.LinkTo(elementId, nameHolder);
	}

	private Autodesk.Revit.DB.ElementId GetCreatedElementId()
	{
		return updaterRegistrar.GetCreatedElementId();
	}

	private void DisableUpdater()
	{
		updaterRegistrar.SetUpdaterEnabled(global::Controls.UpdaterKind.SketchIntermediateFloorCreationUpdater, false);
	}

	public string GetName()
	{
		return StringResolver.Lookup2(-1193608081);
	}

	public void Apply()
	{
		externalEvent = Autodesk.Revit.UI.ExternalEvent.Create(this);
		stage = 0;
	}

	public void ApplyTo(NameHolder holder)
	{
		stage = 0;
		nameHolder = holder;
		// Without a prior Apply the event is null and nothing is raised.
		externalEvent?.Raise();
	}
}
