/*
 * Acts as the Revit add-in entry point. At startup it stores the UI application, initialises the
 * ramp schema through RampLoader, registers two dynamic updaters and registers three failure
 * definitions. At shutdown it unregisters both updaters. The ramp updater fires when ramps are
 * added, change geometry or are deleted. The direct-shape updater fires when direct shapes are
 * deleted or change geometry.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RampArrow
{ 
    public class RampSlopePathUpdater : IExternalApplication
    {
        private UIControlledApplication uiApp;

        public RampSlopePathUpdater() { /*Constructor*/}

        public Result OnStartup(UIControlledApplication application)
        {
            uiApp = application;
            // Also stores the application in the shared static state, so code outside this class
            // can reach it.
            ApplicationState.SetApplication(application);

            // The schema is set up before the updaters are registered.
            InitializeSchema();
            RegisterUpdater();
            RegisterAbortingFailures();
            RegisterNoPartSchedulingAllowedFailure();
            RegisterPointIsOutOfBoundryFailure();
            return Result.Succeeded;
        }

        private void InitializeSchema()
        {
            RampLoader.Initialize();
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            uiApp = application;
            DeRegisterUpdater();
            return Result.Succeeded;

        }

        private void RegisterUpdater()
        {
            //slope arrow updater
            RampGeometryUpdater updater = new RampGeometryUpdater(uiApp);
            // Passing true marks the updater optional, so documents that carry its triggers can
            // still be opened when the add-in is not loaded.
            UpdaterRegistry.RegisterUpdater(updater, true);
            ElementCategoryFilter filter = new ElementCategoryFilter(BuiltInCategory.OST_Ramps);
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeElementAddition());
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeGeometry());
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeElementDeletion());

            //direct shape updater to process deleting direct shape and to update direct shape geometry by ramp
            DirectShapeUpdater directShapeUpdater = new DirectShapeUpdater(uiApp);
            UpdaterRegistry.RegisterUpdater(directShapeUpdater, true);
            ElementClassFilter dsFilter = new ElementClassFilter(typeof(DirectShape));
            UpdaterRegistry.AddTrigger(directShapeUpdater.GetUpdaterId(), dsFilter, Element.GetChangeTypeElementDeletion());
            UpdaterRegistry.AddTrigger(directShapeUpdater.GetUpdaterId(), dsFilter, Element.GetChangeTypeGeometry());

        }

        private void DeRegisterUpdater()
        {
            // These fresh instances are built only to read their ids, so an updater's id must be
            // the same on every construction for the unregister calls to match the registered
            // updaters.
            RampGeometryUpdater updater = new RampGeometryUpdater(uiApp);
            UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            DirectShapeUpdater directShapeUpdater = new DirectShapeUpdater(uiApp);
            UpdaterRegistry.UnregisterUpdater(directShapeUpdater.GetUpdaterId());
        }

        private void RegisterAbortingFailures()
        {
            // Revit accepts new failure definitions only during application startup, which is why
            // all three are created from OnStartup.
            string guidStr = Data.MessageExtendedArrowIsNotAllowedGUID;
            var gg = new Guid(guidStr);
            FailureDefinitionId failureIdAbortOperation = new FailureDefinitionId(gg);
            // The definition stays registered with the application under this GUID; the returned
            // object is not kept.
            FailureDefinition failDef = FailureDefinition.CreateFailureDefinition(failureIdAbortOperation, FailureSeverity.Warning, Data.MessageExtendedArrowIsNotAllowedText);
        }

        private void RegisterPointIsOutOfBoundryFailure()
        {
            string guidStr = Data.MessageArrowInvisibleGUID;
            var gg = new Guid(guidStr);
            FailureDefinitionId failureIdAbortOperation = new FailureDefinitionId(gg);
            // Registers the arrow-invisible message as a warning under its own GUID.
            FailureDefinition failDef = FailureDefinition.CreateFailureDefinition(failureIdAbortOperation, FailureSeverity.Warning, Data.MessageArrowInvisibleText);
        }

        private void RegisterNoPartSchedulingAllowedFailure()
        {
            string guidStr = Data.MessagePointIsOutOfBoundaryGUID;
            var gg = new Guid(guidStr);
            FailureDefinitionId failureIdWarn = new FailureDefinitionId(gg);
         
             // The point-out-of-boundary message is an error, so it gets a DeleteElements
             // resolution, captioned with the caption text, that lets the user clear it by
             // deleting the elements involved.
             FailureDefinition.CreateFailureDefinition(failureIdWarn, FailureSeverity.Error,
                Data.MessagePointIsOutText).AddResolutionType(FailureResolutionType.DeleteElements, Data.MessagePointIsOutCaptionText, typeof(DeleteElements));
        }
    }
}
