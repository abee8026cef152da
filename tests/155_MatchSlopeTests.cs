using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MatchSlope;
using MatchSlope.Common;
using MatchSlope.Events.SourceSelectionEvent;
using MatchSlope.ExtensibleStorage;
using MatchSlope.MVVM.View;
using MatchSlope.MVVM.VM;
using MatchSlope.SettingsWindow.VM;
using Xunit;

namespace EnvLoader.Tests
{
    [Collection("Host idle events and cut/fill")] // ExternalEvent.ExecutePending runs every raised event; the tool's selection state is static
    public class MatchSlopeTests
    {
        private static Floor FloorAt(Document doc, double z)
        {
            var p = new[] { new XYZ(0, 0, z), new XYZ(10, 0, z), new XYZ(10, 10, z), new XYZ(0, 10, z) };
            using (var t = new Transaction(doc, "floor"))
            {
                t.Start();
                var floor = Floor.Create(doc, new List<CurveLoop> { CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList()) },
                    ElementId.InvalidElementId, ElementId.InvalidElementId);
                t.Commit();
                return floor;
            }
        }

        private sealed class Closeable : ICloseable
        {
            public bool Closed { get; private set; }

            public double Left { get; set; }

            public double Top { get; set; }

            public void Close() => Closed = true;
        }

        // A selection step runs in the host's idle moment, picking until the window ends it (every pick here is cancelled, as
        // by Esc): with the window closed, nothing goes on to the next step, and the window is told to close.
        [Fact]
        public void Selection_EndedByClosingTheWindow_PassesNothingOn()
        {
            var doc = new Document();
            var view = doc.AddElement(new ViewPlan());
            doc.ActiveView = view;
            var source = FloorAt(doc, 0);
            var uiapp = new UIDocument(doc).Application;
            RevitVersionInfo.InitializeVersion(uiapp);
            MatchSlope.LocalizationHelper.Initialize();
            CurrentState.RefToHighlite = new List<Reference> { new Reference(source) };
            IList<Reference> passed = null;

            SelectionEvent.CreateInstance(uiapp, references => passed = references, new SelectionArgs("pick", new FloorRoofToposolidSelectionFilter(), true));
            SelectionEvent.StartSelection();
            Assert.True(CurrentState.IsWindowActive);
            var closed = false;
            var shown = new ViewModel("pick");
            shown.OnRequestClose += (sender, e) => closed = true;
            ViewModelManager.SetInstance(shown);
            CurrentState.IsWindowActive = false;
            ExternalEvent.ExecutePending(uiapp);

            Assert.Null(passed);
            Assert.True(closed);
        }

        // The window's Apply is given only with picks; it and Cancel tell the selection which ended it; no picks read as "No".
        [Fact]
        public void SelectionWindow_ApplyNeedsPicks_AndTellsTheSelectionWhichButtonEndedIt()
        {
            MatchSlope.LocalizationHelper.Initialize();
            var vm = new ViewModel("pick");
            var window = new Closeable();

            Assert.Equal(MatchSlope.LocalizationHelper.GetText(MatchSlope.Common.MultilangManagerNS.MultiLangKey.StrNo), vm.ElemCountString);
            Assert.False(vm.ApplyCommand.CanExecute(window));
            vm.ElementCount = 2;
            Assert.Equal("2", vm.ElemCountString);
            Assert.True(vm.ApplyCommand.CanExecute(window));
            vm.ApplyCommand.Execute(window);
            Assert.Equal(EscSender.Apply, CurrentState.EscSender);
            Assert.True(window.Closed);
            vm.CancelCommand.Execute(new Closeable());
            Assert.Equal(EscSender.Cancel, CurrentState.EscSender);
            CurrentState.EscSender = EscSender.User;
        }

        // The methods offered follow the faces the sources have; a variable floor among the targets rules out the base methods.
        // The stored method is kept when it is offered, else the first offered one is chosen; OK alone succeeds.
        [Fact]
        public void Settings_OfferTheMethodsTheSlabsAllow_AndKeepTheStoredOneWhenOffered()
        {
            MatchSlope.LocalizationHelper.Initialize();
            var stored = new SlopeCloneOptions(ShapeCopyType.BaseToBase, 0.5, 0.1, true);

            var vm = new SettingsWindowViewModel(new Document(), stored, false, true, true);
            Assert.Equal(ShapeCopyType.BaseToBase, vm.SelectedItem.Type);
            Assert.All(vm.ComboBoxItems, item => Assert.True(item.IsEnabled));

            vm = new SettingsWindowViewModel(new Document(), stored, true, true, false);
            Assert.Equal(new List<ShapeCopyType> { ShapeCopyType.TopToTop }, vm.ComboBoxItems.Where(i => i.IsEnabled).Select(i => i.Type).ToList());
            Assert.Equal(ShapeCopyType.TopToTop, vm.SelectedItem.Type);
            Assert.Equal(0.5, vm.Options.Offset);
            Assert.True(vm.Options.IsResetShape);

            vm.CancelCommand.Execute(new Closeable());
            Assert.False(vm.IsSucceed);
            vm.OkCommand.Execute(new Closeable());
            Assert.True(vm.IsSucceed);
        }

        // The settings kept with a project come back as saved; a project without them gives the defaults.
        [Fact]
        public void SettingsStorage_GivesBackTheSavedOptions_OrTheDefaults()
        {
            var doc = new Document();
            Assert.Equal(ShapeCopyType.TopToTop, SettingsStorage.Get(doc).Type);

            SettingsStorage.Save(doc, new SlopeCloneOptions(ShapeCopyType.TopToBase, 1.5, 0.2, true));
            SettingsStorage.Save(doc, new SlopeCloneOptions(ShapeCopyType.BaseToTop, 2.5, 0.3, false));

            var options = SettingsStorage.Get(doc);
            Assert.Equal(ShapeCopyType.BaseToTop, options.Type);
            Assert.Equal(2.5, options.Offset);
            Assert.Equal(0.3, options.Accuracy);
            Assert.False(options.IsResetShape);
            Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.ExtensibleStorage.DataStorage)).ToElements());
        }

        // The slabs to change are floors, roofs and (on the versions that have them) toposolids, but not the sources.
        [Fact]
        public void TargetFilter_TakesSlabsButNotTheSources()
        {
            var doc = new Document();
            var source = FloorAt(doc, 0);
            var target = FloorAt(doc, 1);
            var filter = new ElementExclusionFilter(new List<ElementId> { source.Id });

            Assert.False(filter.AllowElement(source));
            Assert.True(filter.AllowElement(target));
            Assert.False(filter.AllowElement(doc.AddElement(new FamilyInstance())));
        }

        // Loose curves are chained end to start into runs, a curve drawn the other way round being turned.
        [Fact]
        public void OrderCurves_ChainsLooseCurvesIntoRuns()
        {
            var a = Line.CreateBound(new XYZ(0, 0, 0), new XYZ(1, 0, 0));
            var b = Line.CreateBound(new XYZ(2, 0, 0), new XYZ(1, 0, 0));
            var c = Line.CreateBound(new XYZ(5, 5, 0), new XYZ(6, 5, 0));

            var runs = GeomUtils.OrderCurves2(new List<Curve> { a, c, b });

            Assert.Equal(2, runs.Count);
            var run = runs.Single(r => r.Count == 2);
            Assert.True(run[0].GetEndPoint(1).IsAlmostEqualTo(run[1].GetEndPoint(0)));
            Assert.True(run.Last().GetEndPoint(1).IsAlmostEqualTo(new XYZ(2, 0, 0)) || run.First().GetEndPoint(0).IsAlmostEqualTo(new XYZ(2, 0, 0)));
        }

        // A run that cannot grow forward grows at its head: a curve starting there is turned, one ending there kept.
        [Fact]
        public void OrderCurves_GrowsRunBackwardInChain()
        {
            var a = Line.CreateBound(new XYZ(1, 0, 0), new XYZ(2, 0, 0));
            var b = Line.CreateBound(new XYZ(1, 0, 0), new XYZ(0, 0, 0));
            var c = Line.CreateBound(new XYZ(-1, 0, 0), new XYZ(0, 0, 0));

            var run = Assert.Single(GeomUtils.OrderCurves2(new List<Curve> { a, b, c }));

            Assert.Equal(3, run.Count);
            Assert.True(run[0].GetEndPoint(1).IsAlmostEqualTo(run[1].GetEndPoint(0)));
            Assert.True(run[1].GetEndPoint(1).IsAlmostEqualTo(run[2].GetEndPoint(0)));
        }
    }
}
