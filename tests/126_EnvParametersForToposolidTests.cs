using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using EnvParametersForToposolid;
using EnvParametersForToposolid.Entities;
using EnvParametersForToposolid.Events;
using EnvParametersForToposolid.ParameterUtils;
using EnvParametersForToposolid.Storages;
using EnvParametersForToposolid.Updaters;
using Xunit;

namespace EnvLoader.Tests
{
    [Collection("Host idle events and cut/fill")] // ExternalEvent.ExecutePending runs every raised event, and CutFillProcessing keeps its variable type in a static field
    public class EnvParametersForToposolidTests
    {
        private static Document ProjectWithToposolidType()
        {
            var doc = new Document();
            doc.AddElement(new ToposolidType(1.0, false) { Name = "Site" });
            doc.AddElement(new Level { Name = "Level 1" });
            return doc;
        }

        private static UIApplication Open(Document doc) =>
            new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };

        private static Parameter P(Element e, string guid) => e.get_Parameter(new Guid(guid));

        [Fact]
        public void Startup_OpeningAProjectAddsTheParametersAndRegistersTheUpdaters()
        {
            var host = new ControlledApplication();
            Assert.Equal(Result.Succeeded, new App().OnStartup(new UIControlledApplication(host)));
            var doc = ProjectWithToposolidType();

            host.RaiseDocumentOpened(doc);
            ExternalEvent.ExecutePending(Open(doc));

            Assert.True(ParametersBL.CheckIfParameterExist(doc, out long yesNoId));
            var names = UpdaterRegistry.GetRegisteredUpdaters().Select(u => u.GetUpdaterName()).ToList();
            Assert.Contains("ToposolidSharedParameterValueChanges", names);
            Assert.Contains("ToposolidChangeGeometryUpdater", names);
            Assert.Contains("TopoUpdater", names);
            Assert.Contains("ToposolidChange", names);
            var valueUpdater = UpdaterRegistry.GetRegisteredUpdaters().Single(u => u.GetUpdaterName() == "ToposolidSharedParameterValueChanges");
            Assert.Equal(yesNoId, UpdaterRegistry.GetTriggers(valueUpdater.GetUpdaterId()).Single().Change.ParameterId.Value);
            Assert.Equal(Result.Succeeded, new App().OnShutdown(new UIControlledApplication(host)));
        }

        [Fact]
        public void Startup_ARequestDuringSyncWithCentralIsDropped()
        {
            var host = new ControlledApplication();
            new App().OnStartup(new UIControlledApplication(host));
            var doc = ProjectWithToposolidType();

            host.RaiseSynchronizing(doc, finished: false);
            host.RaiseDocumentOpened(doc);
            ExternalEvent.ExecutePending(Open(doc));
            host.RaiseSynchronizing(doc, finished: true);
            ExternalEvent.ExecutePending(Open(doc));

            Assert.Empty(doc.Elements.OfType<SharedParameterElement>());
        }

        [Fact]
        public void CreateParameters_BindsTheFiveEarthworkParametersToToposolids()
        {
            var doc = ProjectWithToposolidType();
            Assert.False(ParametersBL.CheckIfParameterExist(doc, out _));

            ParametersBL.CreateParameters(doc);

            Assert.True(ParametersBL.CheckIfParameterExist(doc, out long parameterId));
            var yesNo = doc.Elements.OfType<SharedParameterElement>().Single(s => s.GuidValue.ToString() == ParametersBL.CALCULATEEARTHWORKSGUID);
            Assert.Equal(yesNo.Id.Value, parameterId);
            // The probe's throwaway toposolid is rolled back.
            Assert.Empty(doc.Elements.OfType<Toposolid>());
        }

        [Fact]
        public void DeleteExistingParameter_RemovesOnlyTheEarthworkSharedParameters()
        {
            var doc = ProjectWithToposolidType();
            ParametersBL.CreateParameters(doc);
            Assert.Equal(5, doc.Elements.OfType<SharedParameterElement>().Count());

            ParametersBL.DeleteExistingParameterIfExistsButWithoutBinding(doc);

            Assert.Empty(doc.Elements.OfType<SharedParameterElement>());
        }

        private static CurveLoop Square(double x0, double size)
        {
            var p = new[] { new XYZ(x0, x0, 0), new XYZ(x0 + size, x0, 0), new XYZ(x0 + size, x0 + size, 0), new XYZ(x0, x0 + size, 0) };
            return CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList());
        }

        // A project with the earthwork parameters, an existing ground (top 10 ft) and a new
        // toposolid 20 x 20 ft lowered to 7 ft, inside an open transaction as an updater runs.
        private static (Document, Toposolid existing, Toposolid newTopo) Site()
        {
            var doc = ProjectWithToposolidType();
            ParametersBL.CreateParameters(doc);
            var type = doc.Elements.OfType<ToposolidType>().First();
            var ground = doc.AddElement(new Level { Elevation = 10 });
            var design = doc.AddElement(new Level { Elevation = 7 });
            new Transaction(doc).Start();
            var existing = Toposolid.Create(doc, new List<CurveLoop> { Square(0, 100) }, type.Id, ground.Id);
            var newTopo = Toposolid.Create(doc, new List<CurveLoop> { Square(20, 20) }, type.Id, design.Id);
            existing.get_Parameter(BuiltInParameter.HOST_COMPARISON_AREAS_ID).Set(newTopo.Id);
            return (doc, existing, newTopo);
        }

        [Fact]
        public void Calculate_WritesTheVolumesAndLinksTheExistingToposolid()
        {
            var (doc, existing, newTopo) = Site();
            var item = new CalculateItem(newTopo, P(newTopo, ParametersBL.EARTHWORKNETGUID), P(newTopo, ParametersBL.EARTHWORKFILLGUID),
                P(newTopo, ParametersBL.EARTHWORKCUTGUID), P(newTopo, ParametersBL.WARNINGEARTHWORKCALCULATIONGUID), true, null);

            new CalculationClass(new List<CalculateItem> { item }).Calculate(Open(doc));

            Assert.Equal(1200, P(newTopo, ParametersBL.EARTHWORKCUTGUID).AsDouble(), 6);
            Assert.Equal(0, P(newTopo, ParametersBL.EARTHWORKFILLGUID).AsDouble(), 6);
            Assert.Equal(-1200, P(newTopo, ParametersBL.EARTHWORKNETGUID).AsDouble(), 6);
            Assert.Equal(existing.UniqueId, EnvTopoCalculationStorage.GetLinkedExistingTopoId(doc, newTopo.Id));
        }

        [Fact]
        public void Calculate_AFailedItemClearsTheVolumesAndWritesTheError()
        {
            var (doc, existing, newTopo) = Site();
            existing.get_Parameter(BuiltInParameter.HOST_COMPARISON_AREAS_ID).Set(ElementId.InvalidElementId);
            P(newTopo, ParametersBL.EARTHWORKCUTGUID).Set(5.0);
            var item = new CalculateItem(newTopo, P(newTopo, ParametersBL.EARTHWORKNETGUID), P(newTopo, ParametersBL.EARTHWORKFILLGUID),
                P(newTopo, ParametersBL.EARTHWORKCUTGUID), P(newTopo, ParametersBL.WARNINGEARTHWORKCALCULATIONGUID), true, null);

            new CalculationClass(new List<CalculateItem> { item }).Calculate(Open(doc));

            Assert.False(P(newTopo, ParametersBL.EARTHWORKCUTGUID).HasValue);
            Assert.True(P(newTopo, ParametersBL.WARNINGEARTHWORKCALCULATIONGUID).HasValue);
        }

        [Fact]
        public void DeleteLink_KeepsTheOtherStoredSettings()
        {
            var (doc, existing, newTopo) = Site();
            EnvTopoCalculationStorage.StorageLinkedExistingTopoId(doc, newTopo.Id, existing.UniqueId, true);
            var schema = EnvTopoCalculationStorage.GetStorageIfExist(doc, false);
            var entity = newTopo.GetEntity(schema);
            entity.Set("Max_Slope", "30");
            newTopo.SetEntity(entity);

            EnvTopoCalculationStorage.DeleteLinkedExistingTopoId(doc, newTopo.Id);

            Assert.Equal(string.Empty, EnvTopoCalculationStorage.GetLinkedExistingTopoId(doc, newTopo.Id));
            Assert.Equal("30", newTopo.GetEntity(schema).Get<string>("Max_Slope"));
        }

        [Fact]
        public void ValueUpdater_TurningTheCalculationOffClearsTheVolumes()
        {
            var (doc, _, newTopo) = Site();
            P(newTopo, ParametersBL.EARTHWORKCUTGUID).Set(5.0);
            P(newTopo, ParametersBL.EARTHWORKFILLGUID).Set(6.0);
            P(newTopo, ParametersBL.WARNINGEARTHWORKCALCULATIONGUID).Set("old warning");
            P(newTopo, ParametersBL.CALCULATEEARTHWORKSGUID).Set(0);
            var updater = new ToposolidSharedParameterValueChanges(new AddInId(Guid.NewGuid()), P(newTopo, ParametersBL.CALCULATEEARTHWORKSGUID).Id.Value);

            updater.Execute(new UpdaterData(doc, null, new List<ElementId> { newTopo.Id }, null));

            Assert.False(P(newTopo, ParametersBL.EARTHWORKCUTGUID).HasValue);
            Assert.False(P(newTopo, ParametersBL.EARTHWORKFILLGUID).HasValue);
            Assert.False(P(newTopo, ParametersBL.WARNINGEARTHWORKCALCULATIONGUID).HasValue);
        }
    }
}
