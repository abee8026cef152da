using System.Linq;
using Autodesk.Revit.DB;
using SetProjectBasePoint.Handlers;
using SetProjectBasePoint.ProjectBasePoint;
using Xunit;

namespace EnvLoader.Tests
{
    public class SetProjectBasePointTests
    {
        private static Element Placed(Document doc, Element element, BuiltInCategory? category, double minZ, Location location = null)
        {
            element.Category = category.HasValue ? new Category(category.Value) : null;
            element.Location = location ?? new LocationPoint(new XYZ(0, 0, minZ));
            if (location != null) // a location that cannot move: the element's box is that of its geometry
                element.Geometry.Add(Line.CreateBound(new XYZ(0, 0, minZ), new XYZ(1, 1, minZ + 3)));
            return doc.AddElement(element);
        }

        [Fact]
        public void MovingTheBasePointLiftsModelAndViewsButNotTheBasePoint()
        {
            var doc = new Document();
            var wall = Placed(doc, new Element { Pinned = true }, BuiltInCategory.OST_Walls, 0);
            var basePoint = Placed(doc, new Element(), BuiltInCategory.OST_ProjectBasePoint, 0);
            var note = Placed(doc, new Element(), BuiltInCategory.OST_TextNotes, 1);
            var planType = doc.AddElement(new ViewFamilyType { ViewFamily = ViewFamily.FloorPlan });
            var plan = Placed(doc, new Element { TypeId = planType.Id }, null, 0);

            MovingElement[] wrong = MovingBL.MoveElements(doc, 2.5);

            Assert.Empty(wrong);
            Assert.Equal(2.5, ((LocationPoint)wall.Location).Point.Z);
            Assert.True(wall.Pinned);
            Assert.Equal(0, ((LocationPoint)basePoint.Location).Point.Z);
            Assert.Equal(3.5, ((LocationPoint)note.Location).Point.Z);
            Assert.Equal(2.5, ((LocationPoint)plan.Location).Point.Z);
        }

        [Fact]
        public void AnElementThatStaysBehindIsReportedAndShownAsAFailure()
        {
            var doc = new Document();
            Placed(doc, new Element(), BuiltInCategory.OST_Walls, 0);
            var stuck = Placed(doc, new Element(), BuiltInCategory.OST_Floors, 0, new Location());
            FailureMessages.RegisterShowWrongElementsMessage();

            MovingElement[] wrong = MovingBL.MoveElements(doc, 2.5);
            MovingBL.ShowWrongElementsMessage(doc, wrong);

            Assert.Equal(new[] { stuck.Id }, wrong.Select(x => x.Id));
            Assert.Equal(new[] { stuck.Id }, doc.PostedFailures.Single().GetFailingElements());
        }

        [Fact]
        public void ARequestIsTakenOnlyOnce()
        {
            var request = new Request();
            request.Make(RequestId.MainMode);

            Assert.Equal(RequestId.MainMode, request.Take());
            Assert.Equal(RequestId.None, request.Take());
        }
    }
}
