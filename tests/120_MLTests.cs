using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using IXROREL.NewPickObjectAndOptionsBar.StorageUtils;
using ML;
using ML.Entities.Elevations;
using ML.Entities.IsogypsumNotes;
using ML.Entities.Ribbon;
using ML.Entities.Transactions;
using ML.Entities.Updaters;
using ML.IoC;
using ML.Entities;
using ML.Entities.CrossLine;
using ML.Services.Implementation;
using ML.NewPickObjectAndOptionsBar.ExternalEvents;
using ML.NewPickObjectAndOptionsBar.View;
using ML.NewPickObjectAndOptionsBar.View.DBStorage;
using ML.NewPickObjectAndOptionsBar.View.ViewEvents;
using ML.NewPickObjectAndOptionsBar.View.ViewModels;
using WELBEBEX;
using Xunit;

namespace EnvLoader.Tests
{
    [Collection("Isogypsum tools")] // the tools' container, option bar state and schemas are one per process
    public class MLTests
    {
        internal static (Document doc, View view) Plan()
        {
            var doc = new Document();
            var view = doc.AddElement(new View { ViewType = ViewType.FloorPlan });
            doc.ActiveView = view;
            doc.SetDefaultElementTypeId(ElementTypeGroup.TextNoteType, doc.AddElement(new TextNoteType { Name = "2.5mm" }).Id);
            return (doc, view);
        }

        // A contour line at its start point's elevation, on a level sketch plane there.
        internal static ModelCurve Contour(Document doc, XYZ start, XYZ end) =>
            doc.Create.NewModelCurve(Line.CreateBound(start, end), SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, start.Z))));

        // The two contours meet: the end of the first at the start of the second.
        internal static void Join(ModelCurve first, ModelCurve second)
        {
            var atFirst = new ElementArray();
            atFirst.Append(second);
            ((LocationCurve)first.Location).set_ElementsAtJoin(1, atFirst);
            var atSecond = new ElementArray();
            atSecond.Append(first);
            ((LocationCurve)second.Location).set_ElementsAtJoin(0, atSecond);
        }

        internal static void InTransaction(Document doc, Action action)
        {
            using (var t = new Transaction(doc, "test"))
            {
                t.Start();
                action();
                t.Commit();
            }
        }

        private static readonly AddInId AddIn = new AddInId(new Guid("6d1f1c2a-0000-4000-8000-000000000120"));

        // An elevation note on the contour at the point, as the set and check tools place it.
        internal static TextNote Note(Document doc, View view, ModelCurve contour, XYZ point)
        {
            TextNote note = null;
            InTransaction(doc, () => note = new RevitIsogypsumElevationNotesGenerator(
                new RevitIsogypsumElevationTextNotesCollector(new RevitIsogypsumToolsOptionsStorage()),
                new RevitIsogypsumElevationTextNoteGenerator(), new RevitIsogypsumElevationTextNoteStorage()).CreateIsogypsumElevationNote(contour, point, view));
            return note;
        }

        private static Schema CrossLineSchema() => Schema.Lookup(new Guid(ElementStoragePlugin.SchemaGuidCrosslines));

        private static string Length(Document doc, double value) => UnitFormatUtils.Format(doc.GetUnits(), SpecTypeId.Length, value, false);

        private static RevitIsogypsumElevationControl ElevationControl() =>
            new RevitIsogypsumElevationControl(new SetElevationsOptions(new RevitIsogypsumToolsOptionsStorage()),
                new RevitModelLinesRibbon(new RevitTransactionFactory()), new RevitTransactionFactory());

        [Fact]
        public void MLEvents_RegistersTheElevationNoteUpdaters_AndWatchesSaving()
        {
            var application = new UIControlledApplication(new ControlledApplication());
            var before = UpdaterRegistry.GetRegisteredUpdaters().ToList();

            Assert.Equal(Result.Succeeded, new MLEvents().OnStartup(application));
            var added = UpdaterRegistry.GetRegisteredUpdaters().Except(before).ToList();
            try
            {
                Assert.Equal(new[] { "BrokenElevationTextNotesUpdater", "ElementModificationUpdater", "EnvModelLinesTxtElevationBaseUpdater", "EnvModelLinesTxtPBPorSurveyPointElevationUpdater",
                        "IsogypsumsByFloorCreationUpdater", "ModelCurvesUpdater", "TextNoteTextsUpdater" },
                    added.Select(u => u.GetType().Name).OrderBy(n => n, StringComparer.Ordinal));
                Assert.Equal(1, application.SubscriberCount("DocumentSaving"));
                Assert.Equal(1, application.SubscriberCount("DocumentSavingAs"));
                Assert.Equal(1, application.SubscriberCount("SelectionChanged"));
            }
            finally
            {
                new MLEvents().OnShutdown(application);
                foreach (var updater in added)
                    UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            }
            Assert.Equal(0, application.SubscriberCount("DocumentSaving"));
        }

        [Fact]
        public void SetElevation_ACancelledPickEndsTheTool_LeavingTheContoursWhereTheyAre()
        {
            var (doc, _) = Plan();
            var contour = Contour(doc, new XYZ(0, 0, 3), new XYZ(10, 0, 3));
            MLNewOptionBarStorage.StorageMLOptionsElevation(doc, 10, true);

            IoCContainer.ApplicationFacade.SetElevations(new UIDocument(doc));

            Assert.Equal(3, contour.SketchPlane.GetPlane().Origin.Z);
            Assert.False(doc.IsModifiable);
        }

        [Fact]
        public void SetElevationCrossLineCommand_WaitsForTheCutLine_AReferencePlaneTheUserDraws()
        {
            var (doc, _) = Plan();
            var uiApplication = new UIDocument(doc).Application;

            IoCContainer.ApplicationFacade.SetIsogypsumsElevationByCrossLine(uiApplication);

            var launcher = UpdaterRegistry.GetRegisteredUpdaters().OfType<RevitIsogypsumCrossLineSetElevationLauncher>().Single();
            try
            {
                var reference = doc.AddElement(new ReferencePlane { Category = new Category(BuiltInCategory.OST_CLines) });
                var contour = Contour(doc, new XYZ(0, 0, 3), new XYZ(10, 0, 3));
                Assert.Equal(new[] { true, false }, new Element[] { reference, contour }.Select(UpdaterRegistry.GetTriggers(launcher.GetUpdaterId()).Single().Filter.PassesFilter));
                Assert.Equal("ID_REFERENCEPLANE", uiApplication.PostedCommands.Single().Name);
            }
            finally
            {
                UpdaterRegistry.UnregisterUpdater(launcher.GetUpdaterId());
            }
        }

        [Fact]
        public void ElevationControl_MovesContoursToTheBaseLevelPlusTheOffset_ThenStepsTheOffsetOn()
        {
            var (doc, view) = Plan();
            var level = Level.Create(doc, 5);
            var first = Contour(doc, new XYZ(0, 0, 3), new XYZ(10, 0, 3));
            var second = Contour(doc, new XYZ(10, 0, 3), new XYZ(10, 10, 3));
            MLNewOptionBarStorage.StorageMLOptionsElevationBase(doc, level.Id.ToString(), true);
            MLNewOptionBarStorage.StorageMLOptionsElevation(doc, 2, true);
            MLNewOptionBarStorage.StorageMLOptionsIncrement(doc, 0.5, true);

            ElevationControl().SetElevations(view, new[] { first, second });

            Assert.All(new[] { first, second }, c => Assert.Equal(7, c.GeometryCurve.GetEndPoint(1).Z, 9));
            Assert.Equal(7, first.SketchPlane.GetPlane().Origin.Z, 9);
            Assert.Equal(2.5, MLNewOptionBarStorage.GetMLOptionsElevation(doc), 9);
            Assert.Equal(new[] { first.Id, second.Id }, MLAppFunc.ChangeLog.Where(l => l.docHash == doc.GetHashCode()).Select(l => l.id));
        }

        [Fact]
        public void ElevationBase_IsTheStoredLevel_OrTheModelsZeroForNoneOrAnElementThatIsNoLevel()
        {
            var (doc, _) = Plan();
            var level = Level.Create(doc, 5);

            Assert.Equal((0.0, "None"), RevitModelLinesRibbon.GetLevelElevationNewForSet(doc));
            MLNewOptionBarStorage.StorageMLOptionsElevationBase(doc, level.Id.ToString(), true);
            Assert.Equal((5.0, level.Id.ToString()), RevitModelLinesRibbon.GetLevelElevationNewForSet(doc));
            MLNewOptionBarStorage.StorageMLOptionsElevationBase(doc, "123456", true);
            Assert.Equal((0.0, "None"), RevitModelLinesRibbon.GetLevelElevationNewForSet(doc));
        }

        [Fact]
        public void ModelCurvesUpdater_AMovedContourTakesItsNotesAlong_ADeletedOneTakesThemAway()
        {
            var (doc, view) = Plan();
            var contour = Contour(doc, new XYZ(0, 0, 3), new XYZ(10, 0, 3));
            var note = Note(doc, view, contour, new XYZ(5, 0, 3));
            var updater = new ModelCurvesUpdater(AddIn, new RevitIsogypsumElevationTextNoteStorage(), new RevitModelQueryFactory());

            InTransaction(doc, () =>
            {
                contour.SketchPlane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, 6)));
                updater.Execute(new UpdaterData(doc, null, new[] { contour.Id }, null));
            });
            Assert.Equal(Length(doc, 6), note.Text);
            Assert.Equal(6, note.Coord.Z, 9);

            InTransaction(doc, () =>
            {
                doc.Delete(contour.Id);
                updater.Execute(new UpdaterData(doc, null, null, new[] { contour.Id }));
            });
            Assert.Null(doc.GetElement(note.Id));
        }

        [Fact]
        public void TextNoteTextsUpdater_AnElevationTypedIntoANoteMovesItsContourChainThere_ThenTheNoteIsDetached()
        {
            var (doc, view) = Plan();
            var first = Contour(doc, new XYZ(0, 0, 3), new XYZ(10, 0, 3));
            var second = Contour(doc, new XYZ(10, 0, 3), new XYZ(10, 10, 3));
            Join(first, second);
            var note = Note(doc, view, first, new XYZ(5, 0, 3));
            var storage = new RevitIsogypsumElevationTextNoteStorage();

            InTransaction(doc, () =>
            {
                note.Text = Length(doc, 8);
                new TextNoteTextsUpdater(AddIn, storage, new ML.Entities.ElementChain.RevitChainElementsCollector(), new RevitModelQueryFactory())
                    .Execute(new UpdaterData(doc, null, new[] { note.Id }, null));
            });

            Assert.All(new[] { first, second }, c => Assert.Equal(8, c.GeometryCurve.GetEndPoint(0).Z, 9));
            Assert.Equal(8, note.Coord.Z, 9);
            Assert.Equal(Guid.Empty, storage.GetTextNoteIsogypsumIdentity(note));
        }

        [Fact]
        public void ElevationNote_ShowsTheContoursElevationOverItsBase()
        {
            var (doc, view) = Plan();
            var level = Level.Create(doc, 5);
            var note = Note(doc, view, Contour(doc, new XYZ(0, 0, 8), new XYZ(10, 0, 8)), new XYZ(5, 0, 8));

            InTransaction(doc, () => RevitIsogypsumElevationTextNoteStorage.SetDataToElevationBaseIdForTextNote(note, level.Id.ToString()));

            Assert.Equal(Length(doc, 3), new RevitIsogypsumElevationTextNoteStorage().GetText(note));
            Assert.Equal(Length(doc, 8), note.Text);
        }

        [Fact]
        public void ElevationBaseUpdater_AnyEditedNoteOfABaseGetsItsElevationOverTheBaseBack()
        {
            var (doc, view) = Plan();
            var level = Level.Create(doc, 5);
            var notes = new[] { 8.0, 9.0 }.Select(z => Note(doc, view, Contour(doc, new XYZ(0, z, z), new XYZ(10, z, z)), new XYZ(5, z, z))).ToList();

            InTransaction(doc, () =>
            {
                notes.ForEach(n => RevitIsogypsumElevationTextNoteStorage.SetDataToElevationBaseIdForTextNote(n, level.Id.ToString()));
                notes[1].Text = "typed";
                new EnvModelLinesTxtElevationBaseUpdater(AddIn, new RevitIsogypsumElevationTextNoteStorage(), new RevitModelQueryFactory())
                    .Execute(new UpdaterData(doc, null, new[] { notes[1].Id }, null));
            });

            Assert.Equal(Length(doc, 4), notes[1].Text);
        }

        [Fact]
        public void ElementModificationUpdater_ANoteGoneFromAStoredCutLineIsMarkedHandled_WhenTheUserKeepsTheFloors()
        {
            var (doc, view) = Plan();
            var contour = Contour(doc, new XYZ(0, 0, 3), new XYZ(10, 0, 3));
            var kept = Note(doc, view, contour, new XYZ(5, 0, 3));
            DataStorage stored = null;
            InTransaction(doc, () =>
            {
                new RevitProjectCrossLineStorage().Save(view, Line.CreateBound(new XYZ(5, -1, 0), new XYZ(5, 1, 0)), new List<ElementId> { kept.Id, kept.Id }, new[] { contour }, XYZ.BasisZ.Negate());
                stored = doc.Elements.OfType<DataStorage>().First(d => d.GetEntity(CrossLineSchema()).IsValid());
                // The host gives a deleted note's id back as the invalid id.
                var entity = stored.GetEntity(CrossLineSchema());
                entity.Set<IList<ElementId>>("_bigElevations", new List<ElementId> { ElementId.InvalidElementId, kept.Id });
                stored.SetEntity(entity);
            });

            InTransaction(doc, () => new ElementModificationUpdater(AddIn, new RevitModelQueryFactory()).Execute(new UpdaterData(doc, null, null, new[] { new ElementId(123456) })));

            var marks = stored.GetEntity(CrossLineSchema()).Get<IList<ElementId>>("_bigElevations");
            Assert.Equal(new[] { new ElementId(int.MinValue), kept.Id }, marks);
            Assert.NotNull(doc.GetElement(kept.Id));
        }

        [Fact]
        public void ModifyCheckElevation_ThePickedNotesTakeTheChosenTypeAndReadability()
        {
            var (doc, view) = Plan();
            var contour = Contour(doc, new XYZ(0, 0, 3), new XYZ(10, 0, 3));
            var notes = new List<TextNote> { Note(doc, view, contour, new XYZ(2, 0, 3)), Note(doc, view, contour, new XYZ(8, 0, 3)) };
            var chosen = doc.AddElement(new TextNoteType { Name = "3.5mm" });
            var viewModel = new ModifyCheckElevationViewModel(doc);
            ModelLineSettingsProjectStorageReadAndWrite.ReadModifyCheckElevation(doc, viewModel, notes);
            viewModel.SelectedLineType = viewModel.LineTypeList.Single(t => t.Name == "3.5mm");
            viewModel.KeepReadable = !notes[0].KeepRotatedTextReadable;
            SelectionModifyTab.ViewModelManager = new ViewModelManager { ViewModel = viewModel };

            new ModifyTextNoteExternalEvent().Execute(new UIDocument(doc).Application);
            SelectionModifyTab.ViewModelManager = null;

            Assert.All(notes, n => Assert.Equal(chosen.Id, n.GetTypeId()));
            Assert.All(notes, n => Assert.Equal(viewModel.KeepReadable, n.KeepRotatedTextReadable));
        }

        [Fact]
        public void ChainPick_AfterStepping_ALoneContourGivesItself()
        {
            var (doc, _) = Plan();
            var first = Contour(doc, new XYZ(0, 0, 3), new XYZ(10, 0, 3));
            var second = Contour(doc, new XYZ(10, 0, 3), new XYZ(10, 10, 3));
            var third = Contour(doc, new XYZ(10, 0, 3), new XYZ(20, 0, 3));
            Join(first, third);
            Join(first, second);
            ((LocationCurve)first.Location).get_ElementsAtJoin(1).Append(third); // the chain forks where the first contour ends
            var lone = Contour(doc, new XYZ(0, 20, 3), new XYZ(10, 20, 3));
            ML.NewPickObjectAndOptionsBar.Handlers.ApplicationSettings.LineSelectionState = new ML.NewPickObjectAndOptionsBar.MultipleLinesSelection.LineSelectionState(new UIDocument(doc).Application);
            var collector = new ML.NewPickObjectAndOptionsBar.MLSelection.RevitChainElementsCollector();

            collector.FindChainedElements(new Reference(first)).ToList();
            collector.CalculateNextLevel();
            collector.CalculateNextLevel(); // the third of the fork's four variants

            Assert.Equal(new[] { lone.Id }, collector.FindChainedElements(new Reference(lone)));
        }

        [Fact]
        public void CrossSearch_ALineAtElevationZeroFindsTheContoursItCrosses()
        {
            var (doc, _) = Plan();
            var low = Contour(doc, new XYZ(3, -5, 2), new XYZ(3, 5, 2));
            var high = Contour(doc, new XYZ(6, -5, 4), new XYZ(6, 5, 4));
            XYZ direction = null;

            var found = ML.NewPickObjectAndOptionsBar.Main.CrossSearchBL.GetCurvesByCrossing(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), ref direction);

            Assert.Equal(new[] { low.Id, high.Id }, found.Select(i => i.Isogypsum.Id));
        }

        [Fact]
        public void Saving_KeepsTheColouredContoursByDefault_AndForgetsTheirLog()
        {
            var (doc, view) = Plan();
            var contour = Contour(doc, new XYZ(0, 0, 3), new XYZ(10, 0, 3));
            ElevationControl().SetElevations(view, new[] { contour });

            MLAppFunc.UnColor(null, new Autodesk.Revit.DB.Events.DocumentSavingEventArgs(doc));

            Assert.DoesNotContain(MLAppFunc.ChangeLog, l => l.docHash == doc.GetHashCode());
            Assert.NotNull(view.GetElementOverrides(contour.Id).ProjectionLineColor);
        }
    }
}
