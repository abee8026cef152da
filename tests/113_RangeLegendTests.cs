using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;
using RangeLegend.EventsItems.Events;
using RangeLegend.Views.RangeLegendSettings.VM;
using RangeLegend.Views.RangeLegendWin.VM;
using RevitLegendGenerator.Entities.Options;
using Xunit;

namespace EnvLoader.Tests
{
    [Collection("Colour analysis services")] // the legends read the analysis journal, a single instance of the analysis container
    public class RangeLegendTests
    {
        private static UIApplication App(Document doc) => new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };

        private static View View(Document doc, ViewType type) =>
            doc.AddElement(new View { ViewType = type, Category = new Category(BuiltInCategory.OST_Views) });

        // A material tag type the legend settings offer: its family defines the analysis material's shared parameter.
        private static FamilySymbol AnalysisMaterialTag(Document doc, string parameterName = "Наименование аналитического материала")
        {
            var family = doc.AddElement(new Family { Name = "Tag" });
            doc.EditFamily(family).AddElement(new SharedParameterElement(new ExternalDefinition(new ExternalDefinitionCreationOptions(parameterName, SpecTypeId.String.Text))));
            return doc.AddElement(new FamilySymbol { Family = family, Category = new Category(BuiltInCategory.OST_MaterialTags) });
        }

        [Fact]
        public void ExternalApplication_RegistersTheUpdater_ThatKeepsTheFirstLegendViewAddedWhileArmed()
        {
            var updater = LegendElementUpdater.GetInstance();
            Assert.Equal(Result.Succeeded, new RangeLegend.ExternalApplicationNS.ExternalApplication().OnStartup(new UIControlledApplication(new ControlledApplication())));
            try
            {
                Assert.Contains(updater, UpdaterRegistry.GetRegisteredUpdaters());
                var doc = new Document();
                var drafting = View(doc, ViewType.DraftingView);
                var first = View(doc, ViewType.Legend);
                var second = View(doc, ViewType.Legend);

                var before = updater.GetViewElementId();
                updater.Execute(new UpdaterData(doc, new List<ElementId> { first.Id }, null, null));
                Assert.Equal(before, updater.GetViewElementId());

                updater.Arm();
                updater.Execute(new UpdaterData(doc, new List<ElementId> { drafting.Id, first.Id }, null, null));
                updater.Execute(new UpdaterData(doc, new List<ElementId> { second.Id }, null, null));
                Assert.Equal(first.Id, updater.GetViewElementId());
            }
            finally
            {
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            }
        }

        [Fact]
        public void Command_TheAnalysesInTheJournalBecomeTheDialogsShapes_EachAloneInItsOwn3DView()
        {
            var doc = new Document();
            var topography = doc.AddElement(new Element());
            var first = StandInColorAnalysis.Analysis(doc, topography, 10);
            var second = StandInColorAnalysis.Analysis(doc, topography, 10);
            StandInColorAnalysis.Store(doc, first, second);
            var journal = IoCContainer.ResolveMain<IAnalysisRecordsJournal>();
            journal.InitFromDocument(doc);
            var data = journal.GetAllRecordsIds().Select(id => new DirectShapeElement(doc.GetElement(journal.GetColorAnalysElementUniqueId(id)),
                journal.GetAnalysType(id), journal.GetSourceElementUniqueId(id), journal.GetSourceElementLinkInstanceUniqueId(id))).ToList();
            var type = doc.AddElement(new ViewFamilyType { ViewFamily = ViewFamily.ThreeDimensional });

            using (var t = new Transaction(doc, "SetTemplate"))
            {
                t.Start();
                foreach (var item in data)
                    item.View = View3D.CreateIsometric(doc, type.Id);
                t.Commit();
            }

            Assert.Equal(new[] { first.ColorAnalyseElementUniqueId, second.ColorAnalyseElementUniqueId }, data.Select(d => doc.GetElement(d.CurrentId).UniqueId));
            foreach (var item in data)
                Assert.Equal(new[] { item.CurrentId }, doc.Elements.Where(e => !(e is View) && !e.IsHidden(item.View)).Select(e => e.Id));
            Assert.Same(data[0], new RangeLegendDialogMV(data, App(doc)).SelectedItem);
        }

        [Fact]
        public void UpdateAllLegendsCommand_TheSettingsWindowShowsTheStoredSettings_AndApplyHandsThemToTheSaveAndLegendEvents()
        {
            var doc = new Document();
            var tag = AnalysisMaterialTag(doc);
            AnalysisMaterialTag(doc, "Другой параметр");
            RangeLegendSettingsStorage.SaveSettings(doc, new LegendSettings(Style.HorBottom, 3, 2, 1, tag.UniqueId, 0.5));
            SaveSettingsEvent.CreateInstance(doc);
            LegendEventHolder.InitializeLegendEvent(doc);

            var vm = new RangeLegendSettingsViewModel(App(doc), RangeLegendSettingsStorage.GetRangeSettings(doc), false);
            vm.WidthDouble = 4;
            vm.ApplyCommand.Execute(null);

            try
            {
                Assert.Equal(new[] { tag }, vm.MaterialTagList);
                Assert.Same(tag, vm.SelectedMaterialTag);
                var handed = SaveSettingsEvent.GetHandler().Settings;
                Assert.Equal((Style.HorBottom, 4.0, 2.0, 1.0, tag.UniqueId, 0.5), (handed.Style, handed.Width, handed.Height, handed.Gap, handed.MatTagUniqueId, handed.DistToTag));
                Assert.True(SaveSettingsEvent.GetInstance().IsPending);
                Assert.True(LegendEventHolder.GetLegendEvent().IsPending);
                Assert.Same(doc, LegendEventHolder.GetLegendHandler().GetUiDocument().Document);
            }
            finally
            {
                SaveSettingsEvent.GetInstance().Dispose();
                LegendEventHolder.GetLegendEvent().Dispose();
            }
        }

        [Fact]
        public void RangeLegendSettingsStorage_GivesDefaultsUntilSaved_ThenTheSavedSettings_WithADeletedTagAsNone()
        {
            var doc = new Document();
            var tag = AnalysisMaterialTag(doc);

            var defaults = RangeLegendSettingsStorage.GetRangeSettings(doc);
            RangeLegendSettingsStorage.SaveSettings(doc, new LegendSettings(Style.VertCenter, 3, 2, 1, tag.UniqueId, 0.5));
            var saved = RangeLegendSettingsStorage.GetRangeSettings(doc);
            doc.Delete(tag.Id);

            // The project is in feet: 20 x 10 ft thumbnails, 5 ft apart, tags 0.1 ft away on the left.
            Assert.Equal((Style.VertLeft, 20.0, 10.0, 5.0, string.Empty, 0.1), (defaults.Style, defaults.Width, defaults.Height, defaults.Gap, defaults.MatTagUniqueId, defaults.DistToTag));
            Assert.Equal((Style.VertCenter, 3.0, 2.0, 1.0, tag.UniqueId, 0.5), (saved.Style, saved.Width, saved.Height, saved.Gap, saved.MatTagUniqueId, saved.DistToTag));
            Assert.Equal(string.Empty, RangeLegendSettingsStorage.GetRangeSettings(doc).MatTagUniqueId);
        }

        [Fact]
        public void LegendSettings_CentredStylesTagWithoutLeader_AndADeletedTagGivesNoTagType()
        {
            var doc = new Document();
            var tag = AnalysisMaterialTag(doc);

            var centred = new LegendSettings(Style.HorCenter, 3, 2, 1, tag.UniqueId, 0.5).GetTagCreationOptions(doc);
            var right = new LegendSettings(Style.VertRight, 3, 2, 1, "deleted", 0.5).GetTagCreationOptions(doc);

            Assert.Equal((tag.Id, TagPosition.Top, false), (centred.TagSymbolId, centred.TagPosition, centred.HasLeader));
            Assert.Equal((ElementId.InvalidElementId, TagPosition.Right, true), (right.TagSymbolId, right.TagPosition, right.HasLeader));
        }
    }

    [Collection("Host idle events and cut/fill")] // ExternalEvent.ExecutePending runs every raised event
    public class LegendCommandHandlerTests
    {
        // The chooser's Create new legend: the handler posts the host's new-legend command and arms the updater at its first
        // run; at its second it re-enters the command only when the legend view added meanwhile is the active one.
        [Fact]
        public void LegendCommandHandler_CatchesTheNewLegend_AndReentersTheCommandOnlyWhenItIsActive()
        {
            var doc = new Document();
            doc.ActiveView = doc.AddElement(new ViewPlan());
            var app = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };
            foreach (var active in new[] { false, true })
            {
                new LegendCommandHandler().BeginLaunch(app);
                ExternalEvent.ExecutePending(app);
                var legend = doc.AddElement(new View { ViewType = ViewType.Legend, Category = new Category(BuiltInCategory.OST_Views) });
                LegendElementUpdater.GetInstance().Execute(new UpdaterData(doc, new List<ElementId> { legend.Id }, null, null));
                if (active)
                    doc.ActiveView = legend;
                // The re-entered command asks the licence first, which refuses.
                var reentered = Record.Exception(() => ExternalEvent.ExecutePending(app));
                Assert.Equal(active, reentered is Autodesk.Revit.Exceptions.OperationCanceledException);
            }
            var newLegend = RevitCommandId.LookupPostableCommandId((PostableCommand)33531);
            Assert.Equal(new[] { newLegend, newLegend }, app.PostedCommands);
        }
    }
}
