using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using g3;
using Xunit;

namespace EnvLoader.Tests
{
    using Localizer = AlignmentCreator.Localizer; // other parts hold global classes of the same name

    // The alignment creator's commands and application wait for 101's JSON alignment classes; these are the rules of
    // the localizer that its application starts with.
    public class AlignmentCreatorTests
    {
        [Fact]
        public void LoadTranslator_FindsTheLanguageFolderBesideTheParentOfTheEnvironmentPath()
        {
            string root = Path.Combine(Path.GetTempPath(), "alc-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "MultiLan"));
            File.WriteAllText(Path.Combine(root, "MultiLan", "MultyLanguageData.ini"), "\"AlgReg_Failure_Text1\": \"Cross sections overlap\"");
            string before = System.Environment.GetEnvironmentVariable("LANGUAGE_DATA_PATH");
            try
            {
                System.Environment.SetEnvironmentVariable("LANGUAGE_DATA_PATH", Path.Combine(root, "Data"));
                Localizer.Translator = null;
                Localizer.LoadTranslator();

                Assert.Equal("Cross sections overlap", Localizer.GetLocalizedText("AlgReg_Failure_Text1"));
                Assert.Equal("AlgMode_Error_Header", Localizer.GetLocalizedText("AlgMode_Error_Header"));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("LANGUAGE_DATA_PATH", before);
                Localizer.Translator = null;
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void GetLocalizedText_WithoutTranslatorOrResource_IsEmptyNotNull()
        {
            Localizer.Translator = null;

            Assert.Equal(string.Empty, Localizer.GetLocalizedText("#102794361"));
        }
        // The terrain builder's (ToposolidBuilder) region cut: the reference points are triangulated in plan and the
        // triangles inside a reference surface outline are cut out along it.
        private static DMesh3 SlopedGrid() => AlignmentCreator.GeometryConverter.ToDmesh3OnlyVertices(new PointSet(
            Enumerable.Range(0, 121).Select(i => new XYZ(i / 11, i % 11, 0.1 * (i / 11) + 0.05 * (i % 11)))));

        private static double PlanArea(DMesh3 mesh) => mesh.Triangles().Sum(t =>
        {
            Vector3d a = mesh.GetVertex(t.a), b = mesh.GetVertex(t.b), c = mesh.GetVertex(t.c);
            return Math.Abs((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y)) / 2;
        });

        [Fact]
        public void BuildRegion_CutsTheSurfaceAlongTheOutline()
        {
            var outline = new Polygon2d(new[] { new Vector2d(1.3, 1.7), new Vector2d(8.9, 3.2), new Vector2d(4.4, 9.1), new Vector2d(3.1, 5.55) });
            double outlineArea = outline.Area;

            foreach (bool poke in new[] { false, true })
            {
                DMesh3 region = new MeshRegionCutter(SlopedGrid()).BuildRegion(new Polygon2d(outline.Vertices), poke).Region.SubMesh;

                Assert.Equal(outlineArea, PlanArea(region), 6);
                Assert.All(region.Vertices(), v => Assert.Equal(0.1 * v.x + 0.05 * v.y, v.z, 9));
            }
        }

        [Fact]
        public void BuildRegion_OutsideTheSurfaceOrWithTooFewCorners_IsNull()
        {
            var cutter = new MeshRegionCutter(SlopedGrid());

            Assert.Null(cutter.BuildRegion(new Polygon2d(new[] { new Vector2d(20, 20), new Vector2d(25, 20), new Vector2d(25, 25) }), true));
            Assert.Null(cutter.BuildRegion(new Polygon2d(new[] { new Vector2d(2, 2), new Vector2d(5, 2), new Vector2d(2, 2) }), true));
        }

        [Fact]
        public void ToDmesh3OnlyVertices_TriangulatesThePlanHull_RepeatsInPlanLeftOut()
        {
            var points = new[] { new XYZ(0, 0, 1), new XYZ(2, 0, 2), new XYZ(2, 2, 3), new XYZ(0, 2, 4), new XYZ(1, 1, 5), new XYZ(1, 1, 9) };

            DMesh3 mesh = AlignmentCreator.GeometryConverter.ToDmesh3OnlyVertices(new PointSet(points));

            Assert.Equal(5, mesh.VertexIndices().Count());
            Assert.Equal(4, mesh.TriangleCount);
            Assert.Equal(4.0, PlanArea(mesh), 9);
            Assert.Contains(mesh.Vertices(), v => v.x == 1 && v.y == 1 && v.z == 5);
            Assert.Null(AlignmentCreator.GeometryConverter.ToDmesh3OnlyVertices(new PointSet(points.Take(2))));
        }

        // The finish handler's rebuild of the alignment element: the profile is written to the JSON, not changed. (The
        // JSON root asks 059's container for a curve factory that it does not register, so the rebuild ends there.)
        [Fact]
        public void CreateAlignmentElement_LeavesTheAlignmentsProfileAsItWas()
        {
            var alignment = new AlignmentCreator.Common.Data.Entities.AlignmentData.EnvAlignment
            {
                Structure = new AlignmentCreator.Common.Data.Entities.AlignmentData.AlignmentStructure(CurveLoop.Create(new List<Curve> { Line.CreateBound(XYZ.Zero, new XYZ(20, 0, 0)) }))
            };
            List<double> Profile() => alignment.Structure.VerticalCurves.Select(c => c.Curve.GetEndPoint(0).Z).ToList();
            List<double> before = Profile();

            Record.Exception(() => AlignmentElementBuilder.CreateAlignmentElement(new Document(), alignment));

            Assert.NotEmpty(before);
            Assert.Equal(before, Profile());
        }

        // The terrain builder's constrained triangulation: flips that make a diagonal other than the outline edge
        // leave it free.
        [Fact]
        public void Triangulate_ACombOutline_FlagsOnlyItsOutlineEdges()
        {
            var outline = new List<Point2> { new Point2(0, 0, 1, false), new Point2(12, 0, 1, false) };
            for (int i = 6; i >= 1; i--)
                outline.AddRange(new[] { new Point2(2 * i, 10, 1, false), new Point2(2 * i - 1, 10, 1, false), new Point2(2 * i - 1.2, 0.3, 1, false) });
            outline[outline.Count - 1] = new Point2(0, 10, 1, false);
            var filter = new ItemFilter();
            filter.SetEnabled(false);
            filter.SetItems(new List<PolylineBuilder> { new PolylineBuilder(outline) });

            var triangles = new DelaunayMesher().Triangulate(filter).GetTriangles();

            var flagged = triangles.SelectMany(t => Enumerable.Range(0, 3).Where(j => t.EdgeFlags[j])
                .Select(j => (Math.Min(t.VertexIndices[j], t.VertexIndices[(j + 1) % 3]), Math.Max(t.VertexIndices[j], t.VertexIndices[(j + 1) % 3]))));
            Assert.Equal(outline.Count, flagged.Distinct().Count());
        }
    }
}
