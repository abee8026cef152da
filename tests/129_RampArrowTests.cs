using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using RampArrow;
using Xunit;

namespace EnvLoader.Tests
{
    [Collection("Ramp arrow storage")] // the ramp arrow's schemas are registered once per session
    public class RampSlopePathUpdaterTests
    {
        [Fact]
        public void Startup_RegistersTheRampAndArrowUpdatersAndTheFailures()
        {
            // The host starts an application once: its failure definitions can be made only once.
            var app = new UIControlledApplication(new ControlledApplication());
            var application = new RampSlopePathUpdater();

            Assert.Equal(Result.Succeeded, application.OnStartup(app));

            Assert.NotNull(Schema.Lookup(new Guid(Data.RampSchemaGUID)));
            Assert.NotNull(Schema.Lookup(new Guid(Data.DirectShapeSchemaGUID)));
            var rampUpdater = UpdaterRegistry.GetRegisteredUpdaters().Single(u => u.GetUpdaterName() == nameof(RampGeometryUpdater));
            var shapeUpdater = UpdaterRegistry.GetRegisteredUpdaters().Single(u => u.GetUpdaterName() == nameof(DirectShapeUpdater));
            Assert.Equal(3, UpdaterRegistry.GetTriggers(rampUpdater.GetUpdaterId()).Count);
            Assert.Equal(2, UpdaterRegistry.GetTriggers(shapeUpdater.GetUpdaterId()).Count);
            var pointIsOut = FailureDefinition.Find(new FailureDefinitionId(new Guid(Data.MessagePointIsOutOfBoundaryGUID)));
            Assert.Equal(FailureSeverity.Error, pointIsOut.Severity);
            Assert.NotNull(FailureDefinition.Find(new FailureDefinitionId(new Guid(Data.MessageExtendedArrowIsNotAllowedGUID))));
            Assert.NotNull(FailureDefinition.Find(new FailureDefinitionId(new Guid(Data.MessageArrowInvisibleGUID))));

            Assert.Equal(Result.Succeeded, application.OnShutdown(app));
            Assert.False(UpdaterRegistry.IsUpdaterRegistered(rampUpdater.GetUpdaterId()));
            Assert.False(UpdaterRegistry.IsUpdaterRegistered(shapeUpdater.GetUpdaterId()));
        }

        [Fact]
        public void RampUpdater_AReshapedRampGetsItsArrowRebuilt_ADeletedOneLosesIt()
        {
            var doc = new Document();
            new Transaction(doc).Start();
            var ramp = StandInRamp.WithArrow(doc, new ArrowInfo("Arrow", 1, 0.5, false, true, false), 0, 20);
            var plain = StandInRamp.Add(doc, 0, 20);
            var riser = doc.Elements.OfType<ModelCurve>().Last(c => c.DependsOnId == ramp.Id);
            riser.GeometryCurve = Line.CreateBound(new XYZ(10, 0, 0), new XYZ(10, 4, 0));
            var updater = new RampGeometryUpdater(new UIControlledApplication(new ControlledApplication()));

            updater.Execute(new UpdaterData(doc, new List<ElementId> { plain.Id }, new List<ElementId> { ramp.Id }, null));

            var shaft = StandInRamp.Lines(StandInRamp.Arrows(doc, ramp).Single())[0];
            Assert.True(new XYZ(10, 2, 1).DistanceTo(shaft.GetEndPoint(1)) < 1e-9);
            Assert.Empty(StandInRamp.Arrows(doc, plain));

            var shapeId = StandInRamp.Arrows(doc, ramp).Single().Id;
            doc.Delete(ramp.Id);
            updater.Execute(new UpdaterData(doc, null, null, new List<ElementId> { ramp.Id }));

            Assert.Null(doc.GetElement(shapeId));
        }
    }
}
