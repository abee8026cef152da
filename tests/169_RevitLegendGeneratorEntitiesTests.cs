using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Geometry;
using RevitLegendGenerator.Entities.Options;
using RevitLegendGenerator.Entities.Tags;
using RevitLegendGenerator.Entities.Tags.Positions;
using RevitLegendGenerator.Entities.Transactions;
using Xunit;

namespace EnvLoader.Tests
{
    public class RevitLegendGeneratorEntitiesTests
    {
        // A 2 x 1 face in the legend view's plane; its U runs along the first edge, its V is the normal crossed with U.
        private static PlanarFace Face(params XYZ[] corners) => new PlanarFace(new List<IList<XYZ>> { corners });

        private static readonly PlanarFace Plain = Face(new XYZ(0, 0, 0), new XYZ(2, 0, 0), new XYZ(2, 1, 0), new XYZ(0, 1, 0));

        private static void AssertPoint(XYZ expected, XYZ actual) => Assert.True(expected.IsAlmostEqualTo(actual), $"{expected} != {actual}");

        // Places a tag in a view at scale 100 and lets the calculator move it: 0.01 ft on paper is 1 ft in the view.
        private static IndependentTag Adjusted(ITagPositionCalculator calculator, PlanarFace face)
        {
            var doc = new Document();
            var view = doc.AddElement(new View { Scale = 100 });
            var tagged = doc.AddElement(new Element());
            var tag = IndependentTag.Create(doc, view.Id, new Reference(tagged), true, TagMode.TM_ADDBY_MATERIAL, TagOrientation.Horizontal, calculator.FindTargetPoint(face));
            calculator.AdjustPosition(tag, face);
            return tag;
        }

        private static TagCreationOptions Options(TagPosition position, bool hasLeader) => new TagCreationOptions(new ElementId(7), position, 0.01, hasLeader);

        [Fact]
        public void CalculatorFactory_PicksTheSideOfTheOptions_AndTheCentreWithoutALeader()
        {
            var factory = new RevitTagPositionCalculatorFactory();

            Assert.IsType<CenterTagPositionCalculator>(factory.Create(TagPosition.Left, Options(TagPosition.Left, false)));
            Assert.IsType<LeftTagPositionCalculator>(factory.Create(TagPosition.Right, Options(TagPosition.Left, true)));
            Assert.IsType<RightTagPositionCalculator>(factory.Create(TagPosition.Right, Options(TagPosition.Right, true)));
            Assert.IsType<TopTagPositionCalculator>(factory.Create(TagPosition.Top, Options(TagPosition.Top, true)));
            Assert.IsType<BottomTagPositionCalculator>(factory.Create(TagPosition.Bottom, Options(TagPosition.Bottom, true)));
            AssertPoint(new XYZ(1, 0.5, 0), Adjusted(new CenterTagPositionCalculator(), Plain).TagHeadPosition);
        }

        [Fact]
        public void LeftAndRight_TagStandsBesideTheFacesEdge_EvenWhenTheFacesUPointsLeft()
        {
            var mirrored = Face(new XYZ(2, 0, 0), new XYZ(0, 0, 0), new XYZ(0, 1, 0), new XYZ(2, 1, 0));

            var right = Adjusted(new RightTagPositionCalculator(0.01), Plain);
            AssertPoint(new XYZ(3, 0.5, 0), right.TagHeadPosition);
            AssertPoint(new XYZ(2, 0.5, 0), right.LeaderEnd);
            AssertPoint(new XYZ(-1, 0.5, 0), Adjusted(new LeftTagPositionCalculator(0.01), Plain).TagHeadPosition);
            AssertPoint(new XYZ(3, 0.5, 0), Adjusted(new RightTagPositionCalculator(0.01), mirrored).TagHeadPosition);
            AssertPoint(new XYZ(-1, 0.5, 0), Adjusted(new LeftTagPositionCalculator(0.01), mirrored).TagHeadPosition);
        }

        [Fact]
        public void TopAndBottom_TagStandsAboveOrBelowTheFace_EvenWhenTheFacesVPointsDown()
        {
            var upsideDown = Face(new XYZ(0, 1, 0), new XYZ(2, 1, 0), new XYZ(2, 0, 0), new XYZ(0, 0, 0));

            var top = Adjusted(new TopTagPositionCalculator(0.01), Plain);
            AssertPoint(new XYZ(1, 2, 0), top.TagHeadPosition);
            AssertPoint(new XYZ(1, 1, 0), top.LeaderEnd);
            AssertPoint(new XYZ(1, -1, 0), Adjusted(new BottomTagPositionCalculator(0.01), Plain).TagHeadPosition);
            AssertPoint(new XYZ(1, 2, 0), Adjusted(new TopTagPositionCalculator(0.01), upsideDown).TagHeadPosition);
            AssertPoint(new XYZ(1, -1, 0), Adjusted(new BottomTagPositionCalculator(0.01), upsideDown).TagHeadPosition);
        }

        [Fact]
        public void TagFaces_AreThePlanarFacesTowardsAndAwayFromTheViewer()
        {
            var doc = new Document();
            var view = StandInLegend.View(doc);
            var component = StandInLegend.Component(view, StandInLegend.Symbol(doc, StandInLegend.Prefix), XYZ.Zero);

            var faces = new RevitTagFacesFactory(new RevitElementGeometryFactory()).FindLegendComponentTagFaces(component);

            Assert.Equal(2, faces.Count);
            Assert.All(faces, f => Assert.Equal(1, System.Math.Abs(f.FaceNormal.Y), 9));
        }

        [Fact]
        public void TransactionFactory_NestsASubTransactionInAnOpenTransaction()
        {
            var doc = new Document();
            var factory = new RevitTransactionFactory();

            using (var outer = factory.StartTransaction(doc, "outer"))
            {
                Assert.IsType<RevitLegendGenerator.Entities.Transactions.RevitTransaction>(outer);
                var kept = doc.AddElement(new Element());
                using (var inner = factory.StartTransaction(doc, "inner"))
                {
                    Assert.IsType<RevitSubTransaction>(inner);
                    doc.AddElement(new Element());
                }
                Assert.Equal(new[] { kept }, doc.Elements);
                outer.Commit();
            }
            Assert.False(doc.IsModifiable);
            Assert.Single(doc.Elements);
        }
    }
}
