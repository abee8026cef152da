/*
 * Revit add-in entry point that, at startup, initializes localization, registers thirteen dynamic
 * model updaters, initializes the double-parameter message set and then hands control to a startup
 * handler resolved from the IoC container. Every updater gets a single trigger whose filter ANDs
 * an extensible storage schema filter, using a GUID from Common.Data, with one or two element
 * class filters, so only elements carrying that schema's data can fire it. At shutdown the same
 * thirteen updaters are unregistered by id.
 */
using System;

using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

using FilledRegionMy.IoC;
using FilledRegionMy.MessagesNS;
using Autodesk.Revit.DB;
using FilledRegionMy.MessagesNS.DoubleParametersExistMessageNS;
using Autodesk.Revit.DB.ExtensibleStorage;
using Microsoft.Practices.Unity;
using Common = FilledRegionMy.Common;

namespace CreateFilledRegionFromSurface_2019.Application
{
	[Transaction(TransactionMode.Manual)]
	public class ExternalApplication : IExternalApplication
	{
		/// <summary>
		/// Updaters and messages are set up before the startup handler is resolved, so its work
		/// happens with every trigger already in place.
		/// </summary>
		public Autodesk.Revit.UI.Result OnStartup(UIControlledApplication application)
		{
			Localizer.Initialize();

			InitializeRevitEvent(application);
			RegisterDoubleParametersExistMessages();

			// The handler receives ControlledApplication, the database-level application object
			// behind the UI wrapper, not the UIControlledApplication itself.
			IoCContainer.MainResolve<IStartupHandler>().OnStartup(application.ControlledApplication);

			return Result.Succeeded;
		}

		public Autodesk.Revit.UI.Result OnShutdown(UIControlledApplication application)
		{
			OnShutdownUpdater(application);

			return Result.Succeeded;
		}

		/// <summary>
		/// Groups registration by schema: floor and topography elements tagged with the identity
		/// schema, materials tagged with the material schema, and wall or floor types tagged with
		/// the floor type id schema.
		/// </summary>
		private void InitializeRevitEvent(UIControlledApplication application)
		{
			InitializeDocumentEvent(application);
			InitializeElementEvent(application);
			InitializeApplicationEvent(application);
		}

		/// <summary>
		/// Six of these registrations use the identity schema GUID; the last one differs from the
		/// others by reacting to geometry changes only.
		/// </summary>
		private void InitializeDocumentEvent(UIControlledApplication application)
		{
			RegisterUpdaterForElementUpdater(application);
			RegisterUpdaterForMoniterElementCreatedUpdater(application);
			RegisterUpdaterForMoniterElementDeletedUpdater(application);
			RegisterUpdaterForFloorAdditionUpdater(application);
			RegisterUpdaterForMoniterElementChangedUpdater(application);
			RegisterUpdaterForGeometryUpdater(application);

			RegisterUpdaterForUIChangedUpdater(application);
		}

		/// <summary>
		/// Registers FloorGeometryUpdater, which fires only on geometry changes of identity-tagged
		/// floors, unlike the floor updater below that listens to any change type.
		/// </summary>
		private IUpdater RegisterUpdaterForUIChangedUpdater(UIControlledApplication application)
		{
			var updater = new FloorGeometryUpdater(application.ActiveAddInId);
			// Both conditions must hold: the element carries identity schema data and is a Floor.
			var filter = new LogicalAndFilter(
				new ExtensibleStorageFilter(new Guid(Common.Data.IdentityStorageGuid)),					
				new ElementClassFilter(typeof(Floor)));
			// The second argument marks the updater optional in Revit's registry; registration
			// precedes AddTrigger, which refers to the updater by its id.
			UpdaterRegistry.RegisterUpdater(updater, true);
			UpdaterRegistry.AddTrigger(
				updater.GetUpdaterId(),
				filter,
				Element.GetChangeTypeGeometry());
			return updater;
		}
		/// <summary>
		/// Registers OrphanedElementsUpdater for any change type on identity-tagged floors or
		/// topography surfaces.
		/// </summary>
		private IUpdater RegisterUpdaterForElementUpdater(UIControlledApplication application)
		{
			var updater = new OrphanedElementsUpdater(application.ActiveAddInId);

			// The inner OR admits either class, and the outer AND still requires the identity
			// schema data, so an untagged floor never triggers this updater.
			var filter = new LogicalAndFilter(
				new ExtensibleStorageFilter(new Guid(Common.Data.IdentityStorageGuid)),
				new LogicalOrFilter(new ElementClassFilter(typeof(Floor)), new ElementClassFilter(typeof(Autodesk.Revit.DB.Architecture.TopographySurface))));

			UpdaterRegistry.RegisterUpdater(updater, true);
			UpdaterRegistry.AddTrigger(
				updater.GetUpdaterId(),
				filter,
				Element.GetChangeTypeAny());
			return updater;
		}
		/// <summary>
		/// Registers TopoMaterialChangeUpdater for any change type on identity-tagged topography
		/// surfaces only; floors are left to the other updaters.
		/// </summary>
		private IUpdater RegisterUpdaterForMoniterElementChangedUpdater(UIControlledApplication application)
		{
			var updater = new TopoMaterialChangeUpdater(application.ActiveAddInId);

			UpdaterRegistry.RegisterUpdater(updater, true);

			var filter = new LogicalAndFilter(
				new ExtensibleStorageFilter(new Guid(Common.Data.IdentityStorageGuid)),
				new ElementClassFilter(typeof(Autodesk.Revit.DB.Architecture.TopographySurface)));

			UpdaterRegistry.AddTrigger(
				updater.GetUpdaterId(),
				filter,
				Element.GetChangeTypeAny());
			return updater;
		}

		/// <summary>
		/// Registers AddedElementUpdater with the same floor-or-topography filter, but only for
		/// element addition.
		/// </summary>
		private IUpdater RegisterUpdaterForMoniterElementCreatedUpdater(UIControlledApplication application)
		{
			var updater = new AddedElementUpdater(application.ActiveAddInId);

			var filter = new LogicalAndFilter(
				new ExtensibleStorageFilter(new Guid(Common.Data.IdentityStorageGuid)),
				new LogicalOrFilter(new ElementClassFilter(typeof(Floor)), new ElementClassFilter(typeof(Autodesk.Revit.DB.Architecture.TopographySurface))));

			UpdaterRegistry.RegisterUpdater(updater, true);
			UpdaterRegistry.AddTrigger(
				updater.GetUpdaterId(),
				filter,
				Element.GetChangeTypeElementAddition());
			return updater;
		}

		/// <summary>
		/// Registers ElementDeleteUpdater with the floor-or-topography filter, triggered only by
		/// element deletion.
		/// </summary>
		private IUpdater RegisterUpdaterForMoniterElementDeletedUpdater(UIControlledApplication application)
		{
			var updater = new ElementDeleteUpdater(application.ActiveAddInId);

			var filter = new LogicalAndFilter(
				new ExtensibleStorageFilter(new Guid(Common.Data.IdentityStorageGuid)),
				new LogicalOrFilter(new ElementClassFilter(typeof(Floor)), new ElementClassFilter(typeof(Autodesk.Revit.DB.Architecture.TopographySurface))));

			UpdaterRegistry.RegisterUpdater(updater, true);
			UpdaterRegistry.AddTrigger(
				updater.GetUpdaterId(),
				filter,
				Element.GetChangeTypeElementDeletion());
			return updater;
		}

		/// <summary>
		/// Registers TopoGeometryChangeUpdater for any change type on identity-tagged topography
		/// surfaces, so a topography change fires both it and TopoMaterialChangeUpdater.
		/// </summary>
		private IUpdater RegisterUpdaterForFloorAdditionUpdater(UIControlledApplication application)
		{
			var updater = new TopoGeometryChangeUpdater(application.ActiveAddInId);

			UpdaterRegistry.RegisterUpdater(updater, true);

			var filter = new LogicalAndFilter(
				new ExtensibleStorageFilter(new Guid(Common.Data.IdentityStorageGuid)),
				new ElementClassFilter(typeof(Autodesk.Revit.DB.Architecture.TopographySurface)));


			UpdaterRegistry.AddTrigger(
				updater.GetUpdaterId(),
				filter,
				Element.GetChangeTypeAny());


			return updater;
		}

		/// <summary>
		/// Registers FloorTypeChangeUpdater for any change type on identity-tagged floors,
		/// alongside OrphanedElementsUpdater and FloorGeometryUpdater on the same elements.
		/// </summary>
		private IUpdater RegisterUpdaterForGeometryUpdater(UIControlledApplication application)
		{
			var updater = new FloorTypeChangeUpdater(application.ActiveAddInId);

			UpdaterRegistry.RegisterUpdater(updater, true);

			var filter = new LogicalAndFilter(
				new ExtensibleStorageFilter(new Guid(Common.Data.IdentityStorageGuid)),
				new ElementClassFilter(typeof(Floor)));

			UpdaterRegistry.AddTrigger(
				updater.GetUpdaterId(),
				filter,
				Element.GetChangeTypeAny());

			return updater;
		}

		/// <summary>
		/// All four material updaters share the filter of Material elements carrying the material
		/// schema GUID and differ only in change type.
		/// </summary>
		private void InitializeElementEvent(UIControlledApplication application)
		{
			RegisterUpdaterForMaterialAllUpdater(application);
			RegisterUpdaterForMaterialAdditionUpdater(application);
			RegisterUpdaterForMaterialModificationUpdater(application);
			RegisterUpdaterForMaterialDeletionUpdater(application);
		}

		/// <summary>
		/// Registers DuplicateMaterialUpdater, fired only when a tagged material is added.
		/// </summary>
		private IUpdater RegisterUpdaterForMaterialAdditionUpdater(UIControlledApplication application)
		{
			var updater = new DuplicateMaterialUpdater(application.ActiveAddInId);

			UpdaterRegistry.RegisterUpdater(updater, true);

			var filter = new LogicalAndFilter(
				new ExtensibleStorageFilter(new Guid(Common.Data.MaterialStorageGuid)),
				new ElementClassFilter(typeof(Material)));

			UpdaterRegistry.AddTrigger(
				updater.GetUpdaterId(),
				filter,
				Element.GetChangeTypeElementAddition());
			return updater;
		}

		/// <summary>
		/// Registers OrphanedMaterialUpdater for any change type on tagged materials.
		/// </summary>
		private IUpdater RegisterUpdaterForMaterialAllUpdater(UIControlledApplication application)
		{
			var updater = new OrphanedMaterialUpdater(application.ActiveAddInId);

			UpdaterRegistry.RegisterUpdater(updater, true);

			var filter = new LogicalAndFilter(
				new ExtensibleStorageFilter(new Guid(Common.Data.MaterialStorageGuid)),
				new ElementClassFilter(typeof(Material)));

			UpdaterRegistry.AddTrigger(
				updater.GetUpdaterId(),
				filter,
				Element.GetChangeTypeAny());
			return updater;
		}

		/// <summary>
		/// Registers MaterialUpdater, fired only when a tagged material is deleted.
		/// </summary>
		private IUpdater RegisterUpdaterForMaterialDeletionUpdater(UIControlledApplication application)
		{
			var updater = new MaterialUpdater(application.ActiveAddInId);

			UpdaterRegistry.RegisterUpdater(updater, true);

			var filter = new LogicalAndFilter(
				new ExtensibleStorageFilter(new Guid(Common.Data.MaterialStorageGuid)),
				new ElementClassFilter(typeof(Material)));

			UpdaterRegistry.AddTrigger(
				updater.GetUpdaterId(),
				filter,
				Element.GetChangeTypeElementDeletion());
			return updater;
		}

		/// <summary>
		/// Registers MaterialChangeUpdater for any change type, so a change to a tagged material
		/// fires both it and OrphanedMaterialUpdater.
		/// </summary>
		private IUpdater RegisterUpdaterForMaterialModificationUpdater(UIControlledApplication application)
		{
			var updater = new MaterialChangeUpdater(application.ActiveAddInId);

			UpdaterRegistry.RegisterUpdater(updater, true);

			var filter = new LogicalAndFilter(
				new ExtensibleStorageFilter(new Guid(Common.Data.MaterialStorageGuid)),
				new ElementClassFilter(typeof(Material)));

			UpdaterRegistry.AddTrigger(
				updater.GetUpdaterId(),
				filter,
				Element.GetChangeTypeAny());
			return updater;
		}

		/// <summary>
		/// Both type-level updaters watch WallType and FloorType elements that carry the floor type
		/// id schema.
		/// </summary>
		private void InitializeApplicationEvent(UIControlledApplication application)
		{
			RegisterUpdaterForFloorTypeAdditionHostUpdater(application);
			RegisterUpdaterForFloorTypeModificationHostUpdater(application);
		}

		/// <summary>
		/// Registers FloorTypeModifyUpdater for any change type on tagged wall or floor types.
		/// </summary>
		private IUpdater RegisterUpdaterForFloorTypeAdditionHostUpdater(UIControlledApplication application)
		{
			IUpdater updater = new FloorTypeModifyUpdater(application.ActiveAddInId);
			UpdaterRegistry.RegisterUpdater(updater, true);

			var filter = new LogicalAndFilter(
				new ExtensibleStorageFilter(new Guid(Common.Data.FloorTypeIdStorageGuid)),
				new LogicalOrFilter(new ElementClassFilter(typeof(WallType)), new ElementClassFilter(typeof(FloorType))));

			UpdaterRegistry.AddTrigger(
				updater.GetUpdaterId(),
				filter,
				Element.GetChangeTypeAny());

			return updater;
		}

		/// <summary>
		/// Registers FloorTypeDuplicateUpdater for the same tagged types, triggered only by element
		/// addition.
		/// </summary>
		private IUpdater RegisterUpdaterForFloorTypeModificationHostUpdater(UIControlledApplication application)
		{
			IUpdater updater = new FloorTypeDuplicateUpdater(application.ActiveAddInId);
			UpdaterRegistry.RegisterUpdater(updater, true);

			var filter = new LogicalAndFilter(
				new ExtensibleStorageFilter(new Guid(Common.Data.FloorTypeIdStorageGuid)),
				new LogicalOrFilter(new ElementClassFilter(typeof(WallType)), new ElementClassFilter(typeof(FloorType))));

			UpdaterRegistry.AddTrigger(
				updater.GetUpdaterId(),
				filter,
				Element.GetChangeTypeElementAddition());

			return updater;
		}

		/// <summary>
		/// Builds a fresh instance of each registered updater type just to obtain its id; this
		/// works only while an instance built from the same add-in id reports the same UpdaterId as
		/// the one registered at startup.
		/// </summary>
		private void OnShutdownUpdater(UIControlledApplication application)
		{
			// The list must stay in step with the registration methods: each of the thirteen
			// updater types registered above has one unregister call here, and a newly added
			// updater needs its own line.
			var updater = new OrphanedElementsUpdater(application.ActiveAddInId);
			UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
			var addedElementUpdater = new AddedElementUpdater(application.ActiveAddInId);
			UpdaterRegistry.UnregisterUpdater(addedElementUpdater.GetUpdaterId());
			var elementDeleteUpdater = new ElementDeleteUpdater(application.ActiveAddInId);
			UpdaterRegistry.UnregisterUpdater(elementDeleteUpdater.GetUpdaterId());
			var topoGeometryChangeUpdater = new TopoGeometryChangeUpdater(application.ActiveAddInId);
			UpdaterRegistry.UnregisterUpdater(topoGeometryChangeUpdater.GetUpdaterId());
			var materialAllUpdater = new OrphanedMaterialUpdater(application.ActiveAddInId);
			UpdaterRegistry.UnregisterUpdater(materialAllUpdater.GetUpdaterId());
			var materialAdditionUpdater = new DuplicateMaterialUpdater(application.ActiveAddInId);
			UpdaterRegistry.UnregisterUpdater(materialAdditionUpdater.GetUpdaterId());
			var materialModificationUpdater = new MaterialChangeUpdater(application.ActiveAddInId);
			UpdaterRegistry.UnregisterUpdater(materialModificationUpdater.GetUpdaterId());
			var materialDeletionUpdater = new MaterialUpdater(application.ActiveAddInId);
			UpdaterRegistry.UnregisterUpdater(materialDeletionUpdater.GetUpdaterId());
			var topoMaterialChangeUpdater = new TopoMaterialChangeUpdater(application.ActiveAddInId);
			UpdaterRegistry.UnregisterUpdater(topoMaterialChangeUpdater.GetUpdaterId());
			var floorTypeChangeUpdater = new FloorTypeChangeUpdater(application.ActiveAddInId);
			UpdaterRegistry.UnregisterUpdater(floorTypeChangeUpdater.GetUpdaterId());
			IUpdater floorTypeAdditionUpdater = new FloorTypeModifyUpdater(application.ActiveAddInId);
			UpdaterRegistry.UnregisterUpdater(floorTypeAdditionUpdater.GetUpdaterId());
			IUpdater floorTypeModificationUpdater = new FloorTypeDuplicateUpdater(application.ActiveAddInId);
			UpdaterRegistry.UnregisterUpdater(floorTypeModificationUpdater.GetUpdaterId());
			var floorGeometryUpdater = new FloorGeometryUpdater(application.ActiveAddInId);
			UpdaterRegistry.UnregisterUpdater(floorGeometryUpdater.GetUpdaterId());
		}

		/// <summary>
		/// Runs after the updaters are registered and before the startup handler, as called from
		/// OnStartup.
		/// </summary>
		private void RegisterDoubleParametersExistMessages()
		{ 
			DoubleParametersExistMessage.Initialise();
		}
	}
}
