using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using prjAAWProperties;
using prjAAWProperties.ApproximateWallPath;
using prjAAWProperties.MVVM.VM;
using Xunit;

namespace EnvLoader.Tests
{
    public class prjAAWPropertiesTests
    {
        /// <summary>A project with a level and one straight wall of the given length along X.</summary>
        internal static (Document doc, Wall wall) WallProject(double length)
        {
            var doc = new Document { Title = "Walls" };
            doc.GetUnits().SetFormatOptions(UnitType.UT_Angle, new FormatOptions(UnitTypeId.Radians, 0.01));
            var transaction = new Transaction(doc);
            transaction.Start();
            var level = Level.Create(doc, 0);
            var type = doc.AddElement(new WallType { Name = "Generic 200", FamilyName = "Basic Wall", Width = 0.65 });
            var wall = Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(length, 0, 0)), type.Id, level.Id, 10, 0, false, false);
            transaction.Commit();
            return (doc, wall);
        }

        [Fact]
        public void Command_IsRefusedByTheLicenceCheck()
        {
            var (doc, _) = WallProject(10);
            var data = new ExternalCommandData(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) });
            string message = null;

            Assert.Throws<UnauthorizedAccessException>(() => new ApproximateWallPathRun().Execute(data, ref message, new ElementSet()));
        }

        [Fact]
        public void Approximate_ReplacesTheWallWithChordsOfTheSegmentLength()
        {
            var (doc, wall) = WallProject(10);
            WallApproximationHandler.PickedElements = new List<ElementId> { wall.Id };

            WallApproximator.Approximate(doc, 3, 0, true, 0, false);

            var chords = doc.Elements.OfType<Wall>().Select(w => ((LocationCurve)w.Location).Curve).ToList();
            Assert.Null(doc.GetElement(wall.Id));
            Assert.Equal(new[] { 3.0, 3.0, 3.0, 1.0 }, chords.Select(c => Math.Round(c.Length, 6)));
            Assert.True(chords.Last().GetEndPoint(1).IsAlmostEqualTo(new XYZ(10, 0, 0)));
            Assert.All(doc.Elements.OfType<Wall>(), w => Assert.Equal(wall.WallType.Id, w.WallType.Id));
        }

        [Fact]
        public void Split_APositiveSpacingLeavesGaps_ANegativeOneOverlapsTheChords()
        {
            var path = new[] { (Curve)Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)) };
            string Spans(List<Line> lines) => string.Join(" ", lines.Select(l => $"{l.GetEndPoint(0).X:F2}-{l.GetEndPoint(1).X:F2}"));

            var gaps = prjAAWProperties.ApproximateWallPath.Splitter.Splitters.AbstractElementSplitter.SplitCurvesLines(path, 3, 1, true);
            var overlaps = prjAAWProperties.ApproximateWallPath.Splitter.Splitters.AbstractElementSplitter.SplitCurvesLines(path, 3, -1, true);

            Assert.Equal("0.00-3.00 4.00-7.00 8.00-10.00", Spans(gaps));
            Assert.Equal("0.00-3.00 2.00-5.00 4.00-7.00 6.00-9.00 8.00-11.00", Spans(overlaps));
        }

        // A path shorter than the shortest chord allowed (short chords joined) stays one chord.
        [Fact]
        public void Split_APathShorterThanTheShortestChord_StaysOneChord()
        {
            var path = new[] { (Curve)Line.CreateBound(XYZ.Zero, new XYZ(2, 0, 0)) };

            var chord = prjAAWProperties.ApproximateWallPath.Splitter.Splitters.AbstractElementSplitter.SplitCurvesLines(path, 3, 0, true, 3).Single();

            Assert.True(chord.GetEndPoint(0).IsAlmostEqualTo(XYZ.Zero) && chord.GetEndPoint(1).IsAlmostEqualTo(new XYZ(2, 0, 0)));
        }

        [Fact]
        public void Handler_OnFinish_RebuildsOnlyWhenAValueChangedSinceTheLastApply()
        {
            var (edited, editedWall) = WallProject(10);
            var (kept, keptWall) = WallProject(10);
            ViewModelManager.SegmentLength = 3;
            ViewModelManager.Spacing = 0;
            ViewModelManager.IsJoined = true;
            ApplicationState.CurrentState = prjAAWProperties.Common.State.Finish;
            try
            {
                WallApproximationHandler.PickedElements = new List<ElementId> { editedWall.Id };
                ApplicationState.IsViewModelInitialized = true;
                new WallApproximationHandler().Execute(new UIDocument(edited).Application);

                WallApproximationHandler.PickedElements = new List<ElementId> { keptWall.Id };
                ApplicationState.IsViewModelInitialized = false;
                new WallApproximationHandler().Execute(new UIDocument(kept).Application);
            }
            finally
            {
                ApplicationState.CurrentState = prjAAWProperties.Common.State.Unknown;
            }

            Assert.Equal(4, edited.Elements.OfType<Wall>().Count());
            Assert.Same(keptWall, kept.Elements.OfType<Wall>().Single());
        }

        [Fact]
        public void Apply_SavesTheValuesInTheDocument_AndWaitsForAnEditBeforeTheNextApply()
        {
            var (doc, _) = WallProject(10);
            var viewModel = new ViewModel(doc);
            ViewModelManager.SetInstance(viewModel, doc);
            viewModel.MaximumWallLength = "3";
            viewModel.SecondHordeLength = "1";
            ApplicationState.CurrentState = prjAAWProperties.Common.State.Unknown;

            viewModel.ApplyCommand.Execute(null);

            Assert.Equal(prjAAWProperties.Common.State.Apply, ApplicationState.CurrentState);
            Assert.False(viewModel.ApplyCommand.CanExecute(null));
            Assert.Equal(3, ViewModelManager.SegmentLength, 9);
            var reopened = new ViewModel(doc);
            ViewModelManager.SetInstance(reopened, doc);
            Assert.Equal("3", reopened.MaximumWallLength);
            Assert.Equal("1", reopened.SecondHordeLength);
            ApplicationState.CurrentState = prjAAWProperties.Common.State.Unknown;
        }

        [Fact]
        public void Validation_RefusesASegmentUnder22Centimetres_AndASpacingBackBeyondTheSegment_ReadingACommaAsADecimalPoint()
        {
            var (doc, _) = WallProject(10);
            var viewModel = new ViewModel(doc) { MaximumWallLength = "0.5", SecondHordeLength = "-2", RotateAngle = "0" };

            Assert.Equal("Incorrect value", viewModel[nameof(ViewModel.MaximumWallLength)]);
            Assert.Same(System.Windows.Media.Brushes.PaleVioletRed, viewModel.MaximumWallLengthBrush);
            viewModel.MaximumWallLength = "1";
            Assert.Equal(string.Empty, viewModel[nameof(ViewModel.MaximumWallLength)]);
            viewModel.MaximumWallLength = "1,5";
            Assert.Equal(string.Empty, viewModel[nameof(ViewModel.MaximumWallLength)]);
            Assert.Equal("The spacing may not be shorter than minus the segment length", viewModel[nameof(ViewModel.SecondHordeLength)]);
        }
    }
}
