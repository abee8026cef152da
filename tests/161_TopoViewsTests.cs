using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ToposolidPropertiesStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.ViewModel;
using UltimateTopographyEditTool.IoC;
using Xunit;

namespace EnvLoader.Tests
{
    // The tool's modes and panels open WPF windows, which Mono lacks: these tests hold the rules
    // the modes call.
    public class TopoViewsTests
    {
        // The add-lines panel offers the spacing and the segment count; the smart points are the
        // standard options' (and the split lines') own, so the combo box leaves them out.
        [Fact]
        public void AddLinesComboBox_OffersSpacingAndSegmentCount_TheStandardOptionIsTheSmartPoints()
        {
            var offered = Enum.GetValues(typeof(AddLinesTesCurveOption)).Cast<AddLinesTesCurveOption>()
                .Select(o => new AddLinesComboBoxItem(o)).Where(i => i.IsForComboBox).Select(i => i.Option).Distinct().ToList();

            Assert.Equal(new List<AddLinesTesCurveOption> { AddLinesTesCurveOption.DistanceBetweenPoints, AddLinesTesCurveOption.DivideIntoSegments }, offered);
            Assert.Equal(AddLinesTesCurveOption.SmartPoints, AddLinesTesCurveOption.Standard);
            Assert.Equal(AddLinesTesCurveOption.Standard, AddLinesTesCurveOption.Line);
        }

        // A mode button hands the tool's loop the mode clicked, not the one before it.
        [Fact]
        public void MainViewModel_ModeButton_TheSharedStateHoldsTheClickedMode()
        {
            IoCContainer.CurrentState.MainMode = MainMode.None;
            var viewModel = new MainViewModel(new Document());

            viewModel.ChangeCommand.Execute(MainMode.AddPoints);

            Assert.Equal(MainMode.AddPoints, viewModel.MainMode);
            Assert.Equal(MainMode.AddPoints, IoCContainer.CurrentState.MainMode);
        }

        // The modes keep an element's picked points on the element itself: the three lists come
        // back as written (a second write replaces them all), and an unmarked element has none.
        [Fact]
        public void ExternalPointsStorage_KeepsTheThreeListsOnTheElement_AnUnmarkedOneHasNone()
        {
            var doc = new Document();
            var marked = doc.AddElement(new FamilyInstance { Name = "Marked" });
            var unmarked = doc.AddElement(new FamilyInstance { Name = "Unmarked" });
            var storage = new ExternalPointsStorage();

            storage.Set(marked, new List<XYZ> { new XYZ(1, 2, 3) }, new List<XYZ> { new XYZ(0, 0, 1) }, new List<XYZ>());
            storage.Set(marked, new List<XYZ> { new XYZ(4, 5, 6), new XYZ(7, 8, 9) }, new List<XYZ>(), new List<XYZ> { new XYZ(1, 1, 1) });

            Assert.True(storage.IsMarked(marked));
            Assert.Equal(new[] { (4.0, 5.0, 6.0), (7.0, 8.0, 9.0) }, storage.GetGlobalPoints(marked).Select(p => (p.X, p.Y, p.Z)));
            Assert.Empty(storage.GetLocalPoints(marked));
            Assert.Equal(new[] { (1.0, 1.0, 1.0) }, storage.GetLocalFormPoints(marked).Select(p => (p.X, p.Y, p.Z)));
            Assert.False(storage.IsMarked(unmarked));
            Assert.Empty(storage.GetGlobalPoints(unmarked));
        }

        // The saved properties come back though their created phase is gone and the view has no
        // phase to stand in: the saved demolished phase stays, with nothing to compare it against.
        [Fact]
        public void ToposolidPropertiesStorage_CreatedPhaseGoneAndNoViewPhase_KeepsTheSavedDemolishedPhase()
        {
            var doc = new Document();
            doc.ActiveView = doc.AddElement(new View3D());
            var type = doc.AddElement(new ToposolidType());
            var phase = doc.AddElement(new Phase());
            var storage = new ToposolidPropertiesStorage();
            storage.Save(doc, new ToposolidPropertiesBase(doc) { TypeId = type.Id, PhaseCreated = new ElementId(999), PhaseDemolished = phase.Id });

            var properties = storage.Get(doc);

            Assert.Equal(ElementId.InvalidElementId, properties.PhaseCreated);
            Assert.Equal(phase.Id, properties.PhaseDemolished);
        }

        // A saved crease shorter than 5 feet comes back on reading.
        [Fact]
        public void CreaseInTopoElemStorage_ShortCrease_ComesBackAfterSaving()
        {
            var doc = new Document();
            var element = doc.AddElement(new FamilyInstance { Name = "Topo" });
            var storage = new CreaseInTopoElemStorage(null);

            storage.Save(element, new List<Line> { Line.CreateBound(new XYZ(1, 1, 0), new XYZ(3, 1, 0)) });

            Assert.Single(storage.GetSavedCreases(element));
        }

        // A saved curve whose tessellation gives four points comes back on reading.
        [Fact]
        public void CurvesStorage_CurveOfFourPoints_ComesBackAfterSaving()
        {
            var doc = new Document();
            var element = doc.AddElement(new FamilyInstance { Name = "Topo" });
            var system = new TopographyCoordinateSystem(new PointWithIndex(XYZ.Zero, 0), new PointWithIndex(XYZ.BasisX, 1), new PointWithIndex(XYZ.BasisY, 2));
            var storage = new CurvesStorage();
            var spline = HermiteSpline.Create(new List<XYZ> { new XYZ(1, 1, 0), new XYZ(2, 2, 0), new XYZ(3, 1, 0), new XYZ(4, 2, 0) }, false);

            storage.Save(element, new List<Curve> { spline }, system);

            Assert.Single(storage.Get(element, system));
        }
    }
}
