/*
 * Registers a set of Revit dynamic model updaters when the add-in starts and removes them when it
 * shuts down. OnStartup initialises localisation, registers thirteen updaters through three
 * grouping methods, initialises a message type, and then passes the controlled application to a
 * startup handler resolved from the IoC container. Each Activate method follows the same steps: it
 * builds the updater from the add-in id, registers it as optional, and attaches one trigger that
 * pairs an element filter with a change type. Twelve of the thirteen filters require an extensible
 * storage entity of a given schema GUID, so only elements carrying that data wake the updater.
 * OnShutdown rebuilds each updater from the same add-in id only to read its UpdaterId and
 * unregister it.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using FilledRegionMy.IoC;
using Common = FilledRegionMy.Common;
using DoubleParametersExistMessage = FilledRegionMy.MessagesNS.DoubleParametersExistMessageNS.DoubleParametersExistMessage;

namespace CreateFilledRegionFromSurface_2019.Application
{
    [Transaction(TransactionMode.Manual)]
    public class ExternalApplication : IExternalApplication
    {
        public ExternalApplication()
        {
        }

        /// <summary>
        /// Runs once when Revit loads the add-in, before any document is open, so the updaters are
        /// in place for every document opened in the session.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            #region Update
            Localizer.Initialize();
            // Registers all thirteen updaters; OnShutdown must unregister the same set, so any
            // updater added here also needs a matching entry in DisableSurfaceUpdater.
            ActivateDoubleParameterUpdater(application);
            Loc();
            // The startup handler is resolved from the IoC container at this point, after
            // localisation, the updaters and the messages are set up; it receives the
            // ControlledApplication rather than the UI wrapper.
            IoCContainer.MainResolve<IStartupHandler>()
                .OnStartup(application.ControlledApplication);
            #endregion
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // Returns Succeeded even if unregistering fails partway, because no exception is
            // caught here.
            DisableSurfaceUpdater(application);
            return Result.Succeeded;
        }

        /// <summary>
        /// Groups registration into three families: elements carrying the identity schema,
        /// materials carrying the material schema, and wall, floor and toposolid types.
        /// </summary>
        private void ActivateDoubleParameterUpdater(UIControlledApplication application)
        {
            ActivateCheckDoubleParameterUpdater(application);
            ActivateModificateSurfaceUpdater(application);
            ActivateModifyFilledRegionUpdater(application);
        }

        /// <summary>
        /// The called method names do not match the updater each one creates or the change type it
        /// uses; look at the method body to see which updater and trigger is actually registered.
        /// </summary>
        private void ActivateCheckDoubleParameterUpdater(UIControlledApplication application)
        {
            #region Check Double Parameter
            ActivateFloorChangeTypeAnyUpdater(application);
            ActivateSurfaceChangeTypeAnyUpdater(application);
            ActivateIdentityChangeTypeElementAdditionUpdater(application);
            ActivateSurfaceChangeTypeElementAdditionUpdater(application);
            ActivateSurfaceChangeTypeElementDeletionUpdater(application);
            ActivateIdentityChangeTypeElementDeletionUpdater(application);
            ActivateTopographySurfaceChangeTypeAnyUpdater(application);
            #endregion
        }

        /// <summary>
        /// Registers FloorGeometryUpdater so it fires only on geometry changes, not on any change,
        /// to floors or toposolids that carry the identity schema entity.
        /// </summary>
        private IUpdater ActivateTopographySurfaceChangeTypeAnyUpdater(UIControlledApplication application)
        {
            var name = application.ActiveAddInId;
            var updater = new FloorGeometryUpdater(name);
            // Passing true makes the updater optional, so a document edited by it can later be
            // opened without this add-in and Revit gives no missing-updater warning.
            UpdaterRegistry.RegisterUpdater(updater, true);
            // Filter tree: the element must have an entity of the identity schema AND be either a
            // Floor or a Toposolid; untagged floors never trigger this updater.
            var filter = new LogicalAndFilter(
                new ExtensibleStorageFilter(new Guid(Common.Data.IdentityStorageGuid)),
                new LogicalOrFilter(
                    new ElementClassFilter(typeof(Floor)),
                    new ElementClassFilter(typeof(Toposolid))));
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeGeometry());
            return updater;
        }

        /// <summary>
        /// Registers OrphanedElementsUpdater for any change to tagged floors, topography surfaces
        /// or toposolids.
        /// </summary>
        private IUpdater ActivateFloorChangeTypeAnyUpdater(UIControlledApplication application)
        {
            var name = application.ActiveAddInId;
            var updater = new OrphanedElementsUpdater(name);
            UpdaterRegistry.RegisterUpdater(updater, true);
            var filter = new LogicalAndFilter(
                new ExtensibleStorageFilter(new Guid(Common.Data.IdentityStorageGuid)),
                new LogicalOrFilter(
                    new ElementClassFilter(typeof(Floor)),
                    new LogicalOrFilter(
                        new ElementClassFilter(typeof(TopographySurface)),
                        new ElementClassFilter(typeof(Toposolid)))));
            // GetChangeTypeAny covers every modification, so this updater runs on every edit to a
            // matching element, and Revit calls it once per transaction that touches such
            // elements.
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeAny());
            return updater;
        }

        /// <summary>
        /// Registers AddedElementUpdater, despite the method name, and triggers it only when a
        /// tagged floor, topography surface or toposolid is added.
        /// </summary>
        private IUpdater ActivateSurfaceChangeTypeAnyUpdater(UIControlledApplication application)
        {
            var name = application.ActiveAddInId;
            var updater = new AddedElementUpdater(name);
            UpdaterRegistry.RegisterUpdater(updater, true);
            var filter = new LogicalAndFilter(
                new ExtensibleStorageFilter(new Guid(Common.Data.IdentityStorageGuid)),
                new LogicalOrFilter(
                    new ElementClassFilter(typeof(Floor)),
                    new LogicalOrFilter(
                        new ElementClassFilter(typeof(TopographySurface)),
                        new ElementClassFilter(typeof(Toposolid)))));
            // An added element can match the storage filter when it already carries the entity as
            // it is created, for example when an element is copied together with its data.
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeElementAddition());
            return updater;
        }

        /// <summary>
        /// Registers ElementDeleteUpdater on deletion of tagged floors, topography surfaces or
        /// toposolids, despite the "Addition" in the method name.
        /// </summary>
        private IUpdater ActivateIdentityChangeTypeElementAdditionUpdater(UIControlledApplication application)
        {
            var name = application.ActiveAddInId;
            var updater = new ElementDeleteUpdater(name);
            UpdaterRegistry.RegisterUpdater(updater, true);
            var filter = new LogicalAndFilter(
                new ExtensibleStorageFilter(new Guid(Common.Data.IdentityStorageGuid)),
                new LogicalOrFilter(
                    new ElementClassFilter(typeof(Floor)),
                    new LogicalOrFilter(
                        new ElementClassFilter(typeof(TopographySurface)),
                        new ElementClassFilter(typeof(Toposolid)))));
            // For deletion triggers the updater is only given the deleted ids, because the
            // elements no longer exist when it runs.
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeElementDeletion());
            return updater;
        }

        /// <summary>
        /// Registers FloorTypeChangeUpdater for any change to tagged floors or toposolids;
        /// topography surfaces are not included in this filter.
        /// </summary>
        private IUpdater ActivateIdentityChangeTypeElementDeletionUpdater(UIControlledApplication application)
        {
            var name = application.ActiveAddInId;
            var updater = new FloorTypeChangeUpdater(name);
            UpdaterRegistry.RegisterUpdater(updater, true);
            var filter = new LogicalAndFilter(
                new ExtensibleStorageFilter(new Guid(Common.Data.IdentityStorageGuid)),
                new LogicalOrFilter(
                    new ElementClassFilter(typeof(Floor)),
                    new ElementClassFilter(typeof(Toposolid))));
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeAny());
            return updater;
        }

        /// <summary>
        /// Registers TopoGeometryChangeUpdater for any change to tagged topography surfaces only.
        /// </summary>
        private IUpdater ActivateSurfaceChangeTypeElementAdditionUpdater(UIControlledApplication application)
        {
            var name = application.ActiveAddInId;
            var updater = new TopoGeometryChangeUpdater(name);
            UpdaterRegistry.RegisterUpdater(updater, true);
            var filter = new LogicalAndFilter(
                new ExtensibleStorageFilter(new Guid(Common.Data.IdentityStorageGuid)),
                new ElementClassFilter(typeof(TopographySurface)));
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeAny());
            return updater;
        }

        /// <summary>
        /// Registers TopoMaterialChangeUpdater with the same filter and change type as the previous
        /// method, so both updaters run for every change to a tagged topography surface.
        /// </summary>
        private IUpdater ActivateSurfaceChangeTypeElementDeletionUpdater(UIControlledApplication application)
        {
            var name = application.ActiveAddInId;
            var updater = new TopoMaterialChangeUpdater(name);
            UpdaterRegistry.RegisterUpdater(updater, true);
            var filter = new LogicalAndFilter(
                new ExtensibleStorageFilter(new Guid(Common.Data.IdentityStorageGuid)),
                new ElementClassFilter(typeof(TopographySurface)));
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeAny());
            return updater;
        }

        /// <summary>
        /// Registers four updaters on materials carrying the material schema entity: two for any
        /// change, one for addition and one for deletion.
        /// </summary>
        private void ActivateModificateSurfaceUpdater(UIControlledApplication application)
        {
            ActivateModificateMaterialElementChangeTypeAnyUpdater(application);
            ActivateModificateMaterialElementAdditionUpdater(application);
            ActivateModificateMaterialElementChangeTypeAnyDeletionUpdater(application);
            ActivateModificateMaterialElementDeleteUpdater(application);
        }

        /// <summary>
        /// Registers OrphanedMaterialUpdater for any change to materials tagged with the material
        /// storage schema.
        /// </summary>
        private IUpdater ActivateModificateMaterialElementChangeTypeAnyUpdater(UIControlledApplication application)
        {
            var name = application.ActiveAddInId;
            var updater = new OrphanedMaterialUpdater(name);
            UpdaterRegistry.RegisterUpdater(updater, true);

            var filter = new LogicalAndFilter(
                new ExtensibleStorageFilter(new Guid(Common.Data.MaterialStorageGuid)),
                new ElementClassFilter(typeof(Material)));
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeAny());
            return updater;
        }

        /// <summary>
        /// Registers DuplicateMaterialUpdater, fired when a material carrying the material schema
        /// entity is added.
        /// </summary>
        private IUpdater ActivateModificateMaterialElementAdditionUpdater(UIControlledApplication application)
        {
            var name = application.ActiveAddInId;
            var updater = new DuplicateMaterialUpdater(name);
            UpdaterRegistry.RegisterUpdater(updater, true);

            var filter = new LogicalAndFilter(
                new ExtensibleStorageFilter(new Guid(Common.Data.MaterialStorageGuid)),
                new ElementClassFilter(typeof(Material)));
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeElementAddition());
            return updater;
        }

        /// <summary>
        /// Registers MaterialChangeUpdater with the same filter and change type as
        /// OrphanedMaterialUpdater, so both run on each change to a tagged material.
        /// </summary>
        private IUpdater ActivateModificateMaterialElementChangeTypeAnyDeletionUpdater(UIControlledApplication application)
        {
            var name = application.ActiveAddInId;
            var updater = new MaterialChangeUpdater(name);
            UpdaterRegistry.RegisterUpdater(updater, true);

            var filter = new LogicalAndFilter(
                new ExtensibleStorageFilter(new Guid(Common.Data.MaterialStorageGuid)),
                new ElementClassFilter(typeof(Material)));
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeAny());
            return updater;
        }

        /// <summary>
        /// Registers MaterialUpdater, fired when a tagged material is deleted.
        /// </summary>
        private IUpdater ActivateModificateMaterialElementDeleteUpdater(UIControlledApplication application)
        {
            var name = application.ActiveAddInId;
            var updater = new MaterialUpdater(name);
            UpdaterRegistry.RegisterUpdater(updater, true);

            var filter = new LogicalAndFilter(
                new ExtensibleStorageFilter(new Guid(Common.Data.MaterialStorageGuid)),
                new ElementClassFilter(typeof(Material)));
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeElementDeletion());
            return updater;
        }

        /// <summary>
        /// Registers the two updaters on wall, floor and toposolid types.
        /// </summary>
        private void ActivateModifyFilledRegionUpdater(UIControlledApplication application)
        {
            ActivateModifyFilledRegionAdditionUpdater(application);
            ActivateModifyFilledRegionDeletionUpdater(application);
        }

        /// <summary>
        /// Registers FloorTypeDuplicateUpdater on addition of wall, floor or toposolid types that
        /// carry the floor-type-id schema entity.
        /// </summary>
        private IUpdater ActivateModifyFilledRegionDeletionUpdater(UIControlledApplication application)
        {
            var name = application.ActiveAddInId;
            var updater = new FloorTypeDuplicateUpdater(name);
            UpdaterRegistry.RegisterUpdater(updater, true);
            var filter = new LogicalAndFilter(new ExtensibleStorageFilter(new Guid(Common.Data.FloorTypeIdStorageGuid)),
                new LogicalOrFilter(
                    new ElementClassFilter(typeof(WallType)),
                    new LogicalOrFilter(
                    new ElementClassFilter(typeof(FloorType)),
                    new ElementClassFilter(typeof(ToposolidType)))));
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeElementAddition());
            return updater;
        }

        /// <summary>
        /// Registers FloorTypeModifyUpdater on any change to any wall, floor or toposolid type,
        /// with no extensible storage filter, so it fires for untagged types as well.
        /// </summary>
        private IUpdater ActivateModifyFilledRegionAdditionUpdater(UIControlledApplication application)
        {
            IUpdater updater = new FloorTypeModifyUpdater(application.ActiveAddInId);
            UpdaterRegistry.RegisterUpdater(updater, true);
            // The three classes are combined as (WallType OR FloorType) OR ToposolidType, which
            // matches the same elements as a single three-way OR.
            LogicalOrFilter filter =
                new LogicalOrFilter(new ElementClassFilter(typeof(WallType)), new ElementClassFilter(typeof(FloorType)));
            ElementFilter f =
                new LogicalOrFilter(filter, new ElementClassFilter(typeof(ToposolidType)));
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), f,
                Element.GetChangeTypeAny());
            return updater;
        }

        /// <summary>
        /// Unregisters each of the thirteen updaters registered at startup, using a fresh instance
        /// built from the same add-in id to obtain its UpdaterId.
        /// </summary>
        private void DisableSurfaceUpdater(UIControlledApplication application)
        {
            var aname = application.ActiveAddInId;
            var updaterOrphanedElements = new OrphanedElementsUpdater(aname);
            // This only finds the registered updater if the updater type builds its UpdaterId from
            // the add-in id and a fixed GUID, so a new instance yields the same id as the one
            // registered in OnStartup.
            UpdaterRegistry.UnregisterUpdater(updaterOrphanedElements.GetUpdaterId());

            var updaterAddedElement = new AddedElementUpdater(aname);
            UpdaterRegistry.UnregisterUpdater(updaterAddedElement.GetUpdaterId());

            var updaterElementDelete = new ElementDeleteUpdater(aname);
            UpdaterRegistry.UnregisterUpdater(updaterElementDelete.GetUpdaterId());

            var updaterTopoGeometryChange = new TopoGeometryChangeUpdater(aname);
            UpdaterRegistry.UnregisterUpdater(updaterTopoGeometryChange.GetUpdaterId());

            var updaterOrphanedMaterial = new OrphanedMaterialUpdater(aname);
            UpdaterRegistry.UnregisterUpdater(updaterOrphanedMaterial.GetUpdaterId());

            var updaterMaterialDuplicate = new DuplicateMaterialUpdater(aname);
            UpdaterRegistry.UnregisterUpdater(updaterMaterialDuplicate.GetUpdaterId());

            var updaterMaterialChange = new MaterialChangeUpdater(aname);
            UpdaterRegistry.UnregisterUpdater(updaterMaterialChange.GetUpdaterId());

            var updaterMaterialDelete = new MaterialUpdater(aname);
            UpdaterRegistry.UnregisterUpdater(updaterMaterialDelete.GetUpdaterId());

            var updaterTopoMaterialChange = new TopoMaterialChangeUpdater(aname);
            UpdaterRegistry.UnregisterUpdater(updaterTopoMaterialChange.GetUpdaterId());

            var updaterFloorTypeChange = new FloorTypeChangeUpdater(aname);
            UpdaterRegistry.UnregisterUpdater(updaterFloorTypeChange.GetUpdaterId());

            IUpdater updaterFloorTypeModify = new FloorTypeModifyUpdater(aname);
            UpdaterRegistry.UnregisterUpdater(updaterFloorTypeModify.GetUpdaterId());

            IUpdater updaterFloorTypeDuplicate = new FloorTypeDuplicateUpdater(aname);
            UpdaterRegistry.UnregisterUpdater(updaterFloorTypeDuplicate.GetUpdaterId());

            var updaterFloorGeometry = new FloorGeometryUpdater(aname);
            UpdaterRegistry.UnregisterUpdater(updaterFloorGeometry.GetUpdaterId());
        }

        /// <summary>
        /// Initialises the message type used when duplicate parameters exist; OnStartup calls it
        /// after the updaters are registered and before the startup handler runs.
        /// </summary>
        private void Loc()
        {
            DoubleParametersExistMessage.Initialise();
        }
    }
}
