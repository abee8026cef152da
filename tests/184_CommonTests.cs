using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using SplitSpline.Common;
using SplitSpline.Common.MultilangManagerNS;
using Xunit;

namespace EnvLoader.Tests
{
    public class SplitSplineCommonTests
    {
        private static (Document doc, View view) DocWithView()
        {
            var doc = new Document();
            var view = doc.AddElement(new View());
            doc.ActiveView = view;
            return (doc, view);
        }

        [Fact]
        public void InitialLineProperties_CarryTheSourceLinesPhasesOverridesHidingAndStyleToTheNewPiece()
        {
            var (doc, view) = DocWithView();
            var style = doc.AddElement(new GraphicsStyle());
            var source = doc.AddElement(new ModelCurve { LineStyle = style, CreatedPhaseId = new ElementId(7L), DemolishedPhaseId = ElementId.InvalidElementId });
            view.SetElementOverrides(source.Id, new OverrideGraphicSettings().SetProjectionLineWeight(5));
            view.HideElements(new List<ElementId> { source.Id });
            var piece = doc.AddElement(new ModelCurve { DemolishedPhaseId = new ElementId(3L) });

            InitialLineProperties.Get(source);
            using (var tr = new Transaction(doc, "split"))
            {
                tr.Start();
                InitialLineProperties.Set(piece);
                tr.Commit();
            }

            Assert.Equal(LineType.Model, InitialLineProperties.LineType);
            Assert.Equal(new ElementId(7L), piece.CreatedPhaseId);
            Assert.Equal(new ElementId(3L), piece.DemolishedPhaseId);
            Assert.Equal(5, view.GetElementOverrides(piece.Id).ProjectionLineWeight);
            Assert.True(piece.IsHidden(view));
            Assert.Empty(view.TemporarilyHiddenElementIds);
            Assert.Same(style, piece.LineStyle);
        }

        [Fact]
        public void InitialLineProperties_HideTheNewPieceOnlyTemporarily_WhenTheSourceWasShownOnlyWithHiddenElementsRevealed()
        {
            var (doc, view) = DocWithView();
            var source = doc.AddElement(new DetailCurve());
            var piece = doc.AddElement(new DetailCurve());
            InitialLineProperties.Get(source);
            InitialLineProperties.IsElementVisibleInTemporary = false;

            InitialLineProperties.Set(piece);

            Assert.Equal(LineType.Generic, InitialLineProperties.LineType);
            Assert.False(piece.IsHidden(view));
            Assert.Contains(piece.Id, view.TemporarilyHiddenElementIds);
        }

        [Fact]
        public void XyzProximityComparer_MergesPointsUnderAMillimetreApart_AndNeverMatchesNull()
        {
            var comparer = new XyzProximityComparer();
            var points = new[] { new XYZ(1, 1, 0), new XYZ(1.0005, 1, 0), new XYZ(1.002, 1, 0) };

            Assert.Equal(new[] { 1.0, 1.002 }, points.Distinct(comparer).Select(p => p.X).ToArray());
            Assert.False(comparer.Equals(null, null));
        }

        [Fact]
        public void ResourceExtractor_ReplacesVersionsPast2027_AndKeepsOthersAsGiven()
        {
            ResourceExtractor.StoreValidatedValue("2027");
            Assert.Equal("#-4795883802027", ResourceExtractor.GetStoredValue());
            ResourceExtractor.StoreValidatedValue("2031");
            Assert.Equal("#-479588380#-479588858", ResourceExtractor.GetStoredValue());
            ResourceExtractor.StoreValidatedValue("R24");
            Assert.Equal("#-479588380R24", ResourceExtractor.GetStoredValue());
        }

        [Fact]
        public void Translation_FallsBackToTheBuiltInText_WithoutALanguageFile()
        {
            Assert.Equal("#-479588592", TranslationLookup.Translate2(MultiLangKey.TransactGrSplitSplineText));
        }
    }
}
