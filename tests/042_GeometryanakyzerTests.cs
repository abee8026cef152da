using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Geometryanakyzer;
using Geometryanakyzer.MeshFunctions;
using Xunit;

namespace EnvLoader.Tests
{
    public class GeometryanakyzerTests
    {
        private static DirectShape Shape(Document doc, GeometryObject geometry)
        {
            using (var t = new Transaction(doc, "shape"))
            {
                t.Start();
                var shape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                shape.SetShape(new List<GeometryObject> { geometry });
                t.Commit();
                return shape;
            }
        }

        private static Solid Box(double z0, double height)
        {
            var corners = new[] { new XYZ(0, 0, z0), new XYZ(6, 0, z0), new XYZ(6, 4, z0), new XYZ(0, 4, z0) };
            var loop = CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(corners[i], corners[(i + 1) % 4])).ToList());
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, XYZ.BasisZ, height);
        }

        [Fact]
        public void TopProfile_OfAnElementsSolid_IsTheMeshOfItsUpwardFaces()
        {
            var doc = new Document();
            var shape = Shape(doc, Box(1, 2));

            var profile = new GeometryAnalyzer(shape).GetTopProfile();

            Assert.NotNull(profile);
            Assert.All(profile.Vertices, v => Assert.Equal(3, v.Z, 9));
            Assert.Equal(4, profile.Vertices.Count);
        }

        [Fact]
        public void TopProfile_OfASolidBelowLevelZero_IsStillTheMeshOfItsUpwardFaces()
        {
            var doc = new Document();

            var profile = new GeometryAnalyzer(Shape(doc, Box(-3, 2))).GetTopProfile();

            Assert.NotNull(profile);
            Assert.All(profile.Vertices, v => Assert.Equal(-1, v.Z, 9));
        }

        [Fact]
        public void AnElementWithoutASolidOrMesh_IsNotRecognised_AndGivesNoProfile()
        {
            var doc = new Document();
            var shape = Shape(doc, Line.CreateBound(XYZ.Zero, XYZ.BasisX));

            Assert.False(new GeometryAnalyzer(shape).PossibleToRecognizeGeometry);
            Assert.Null(new GeometryAnalyzer(shape).GetTopProfile());
            Assert.False(new GeometryAnalyzer(doc, Line.CreateBound(XYZ.Zero, XYZ.BasisX)).PossibleToRecognizeGeometry);
        }

        [Fact]
        public void TopTriangles_LeaveOutNearlyVerticalOnes_AndTheHighestIsTheFirstToReachTheTopVertex()
        {
            var mesh = new Mesh(new List<XYZ>
                {
                    new XYZ(0, 0, 1), new XYZ(1, 0, 1), new XYZ(0, 1, 2),
                    new XYZ(5, 0, 0), new XYZ(6, 0, 0), new XYZ(5, 0.005, 1),
                    new XYZ(9, 0, 2), new XYZ(10, 0, 2), new XYZ(9, 1, 2)
                },
                new[] { (0, 1, 2), (3, 4, 5), (6, 7, 8) });
            var analyzer = new ProfileAnalizer(new Document(), mesh, 0, 1);

            var top = analyzer.FindTopTriangles();

            Assert.Equal(new uint[] { 0, 6 }, top.Select(t => t.get_Index(0)).ToArray());
            Assert.Equal(0u, analyzer.FindHighestTriangle(top).get_Index(0));
            var ground = new Mesh(new List<XYZ> { XYZ.Zero, XYZ.BasisX, XYZ.BasisY }, new[] { (0, 1, 2) });
            Assert.Null(analyzer.FindHighestTriangle(new List<MeshTriangle> { ground.get_Triangle(0) }));
        }
    }
}
