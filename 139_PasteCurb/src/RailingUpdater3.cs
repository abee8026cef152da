/*
 * A Revit updater that reacts to any change on family symbols carrying RailingProfileStorage data.
 * While synchronisation is active it does nothing. Otherwise it clears the storage of railings
 * without openings in the changed document and then raises CheckProfileEvent with the updater
 * data. Registering and unregistering both build a new instance.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.Storages;
using PasteCurb.Entities.StoragesClearerNS;
using PasteCurb.Entities.SynchronisationManagerNS;
using PasteCurb.Events.CheckProfileEventNS;
using PasteCurb.IoC;
using PasteCurb.Updaters;

internal sealed class RailingUpdater3 : IUpdater, IRevitUpdater
{
	public RailingUpdater3(AddInId addInId)
	{
		// The id joins the add-in id to a fixed GUID, so the instance built in UnregisterUpdater
		// matches the one that was registered.
		this.id = new UpdaterId(addInId, this._guid);
	}

	public ElementFilter Filter
	{
		get
		{
			return new LogicalAndFilter(new ElementFilter[]
			{
				new ElementClassFilter(typeof(FamilySymbol)),
				new ExtensibleStorageFilter(RailingProfileStorage.Guid)
			});
		}
	}

	public ChangeType ChangeType
	{
		get
		{
			return Element.GetChangeTypeAny();
		}
	}

	public void Execute(UpdaterData UpDate)
	{
		if (IoCContainer.MainResolve<ISynchronisationManager>().IsSynchronisationActive)
		{
			return;
		}
		// Storages are cleared before the event is raised, so handlers see the cleared state.
		this.StoragesClearer.ClearAllRailingsWithoutOpeningsInDocument(UpDate.GetDocument());
		CheckProfileEvent.Raise(UpDate);
	}

	public static void RegisterUpdater(UIControlledApplication application)
	{
		RevitUpdaterRegister.Register(new RailingUpdater3(application.ActiveAddInId));
	}

	public static void UnregisterUpdater(UIControlledApplication application)
	{
		RevitUpdaterRegister.Unregister(new RailingUpdater3(application.ActiveAddInId));
	}

	public UpdaterId GetUpdaterId()
	{
		return this.id;
	}

	public ChangePriority GetChangePriority()
	{
		return ChangePriority.FloorsRoofsStructuralWalls;
	}

	public string GetUpdaterName()
	{
		return "PasteCurb";
	}

	public string GetAdditionalInformation()
	{
		return IoCContainer.MainResolve<ILocalizationService>().Translate2(MultiLangKey.HandleChangesName);
	}

	private readonly UpdaterId id;

	private readonly Guid _guid = new Guid("f2336f2d-725b-439b-9162-c02e439f31b5");

	private IStoragesClearer StoragesClearer = new StoragesClearer();
}
