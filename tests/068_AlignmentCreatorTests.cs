using System.Collections.Generic;
using System.Linq;
using AlignmentCreator.Commands;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Handers;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry.Curves;
using AlignmentCreator.Storages;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using Xunit;

namespace EnvLoader.Tests
{
    using CrossSection = AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection; // the tool's cross section, not the global CrossSection namespace of another part
    using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;

    // Rules the alignment creator's modes rest on: the preview of the cross-section geometry, the
    // drape's thinning of the draped points and the transition profile between two sections.
    public class AlignmentCreatorModesTests
    {
        [Fact]
        public void PreviewShapes_Update_WhenPreviewIsOff_DeletesTheShownPreview()
        {
            var doc = new Document();
            using (var t = new Transaction(doc))
            {
                t.Start("preview");
                PreviewShapes.FirstPreview = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                t.Commit();
            }
            ElementId shown = PreviewShapes.FirstPreview.Id;
            PreviewShapes.IsPreviewing = false;

            PreviewShapes.Update(doc, null, false);

            Assert.Null(doc.GetElement(shown));
            Assert.Null(PreviewShapes.FirstPreview);
        }

        [Fact]
        public void DrapePreview_SimplifyPolyline_DropsPointsOnAnEvenGradeAndKeepsGradeBreaks()
        {
            var points = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(2, 0, 0), new XYZ(3, 0, 1) };

            new DrapePreview(new Document(), null).SimplifyPolyline(points, 0.01);

            Assert.Equal(new[] { 0.0, 2.0, 3.0 }, points.Select(p => p.X));
        }

        [Fact]
        public void Styler_HighlightElements_MarksTheClickedControlPoint()
        {
            var doc = new Document();
            var point = new AlignmentStructure(CurveLoop.Create(new List<Curve> { Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)) })).ControlPoints.First();
            using (var t = new Transaction(doc))
            {
                t.Start("point");
                point.Element = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                t.Commit();
            }
            point.DefaultColor = new Color(0, 0, 0);

            new AlignmentStyler(doc, null).HighlightElements(new[] { point });

            Assert.True(point.IsHighlighted);
        }

        [Fact]
        public void DrawingServers_BoundAMovedAndTurnedSectionBoxWhereItStands()
        {
            var view = new View3D { IsSectionBoxActive = true };
            view.SetSectionBox(new BoundingBoxXYZ { Min = XYZ.Zero, Max = new XYZ(2, 1, 1), Transform = Transform.CreateTranslation(new XYZ(10, 0, 0)) * Transform.CreateRotation(XYZ.BasisZ, System.Math.PI / 2) });

            foreach (var outline in new[] { new DirectContextServer(new Document()).GetBoundingBox(view), new AlignmentCreator.DirectContextServer2(new Document()).GetBoundingBox(view) })
            {
                Assert.True(outline.MinimumPoint.IsAlmostEqualTo(new XYZ(9, 0, 0)));
                Assert.True(outline.MaximumPoint.IsAlmostEqualTo(new XYZ(10, 2, 1)));
            }
        }

        [Fact]
        public void CreateTransitionShape_HalfwayBetweenSections_BlendsTheirHeights()
        {
            CrossSection Section(double parameter, double z) => new CrossSection(parameter, new CrossProfile
            {
                ProfileLoop = CurveLoop.Create(new List<Curve> { Line.CreateBound(new XYZ(-1, 0, z), new XYZ(1, 0, z)) })
            });

            CurveLoop loop = new AlignmentSectionBuilder(null, true).CreateTransitionShape(null, Section(0.2, 0), Section(0.6, 2), 0.4);

            List<XYZ> ends = loop.SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList();
            Assert.All(ends, p => Assert.Equal(1.0, p.Z, 9));
            Assert.Equal(2.0, ends.Max(p => p.X) - ends.Min(p => p.X), 9);
        }

        [Fact]
        public void Simplify_JoinsLaterCurvesInLineAfterAPairThatCannotJoin()
        {
            var curves = new List<Curve> { Line.CreateBound(new XYZ(0, 0, 0), new XYZ(1, 0, 0)), Line.CreateBound(new XYZ(1, 0, 0), new XYZ(1, 1, 0)), Line.CreateBound(new XYZ(1, 1, 0), new XYZ(1, 2, 0)) };

            Assert.Equal(2, CurveFunctions.Simplify(curves).Count);
        }
    }

    // The alignment's data (structure, reference surface, storage) and the handler that ends an editing session; the
    // commands that open the editor end at the licence check.
    public class AlignmentCreatorDataTests
    {
        private static CurveLoop Path(params XYZ[] points) =>
            CurveLoop.Create(Enumerable.Range(0, points.Length - 1).Select(i => (Curve)Line.CreateBound(points[i], points[i + 1])).ToList());

        [Fact]
        public void FinishHandler_Cancelled_PutsBackTheUsersThinLinesAndSavesNothing()
        {
            var doc = new Document();
            AlignmentSetup.ThinLinesWereEnabled = false;
            ThinLinesOptions.AreThinLinesEnabled = true;
            AlignmentStatesManager.ActiveState = new AlignmentState(new EnvAlignment(), AlignmentGeometryOperations.Initial);
            FinishExternalEventHander.IsFinish = false;

            new FinishExternalEventHander(doc).Execute(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) });

            Assert.False(ThinLinesOptions.AreThinLinesEnabled);
            Assert.Empty(doc.Elements.OfType<DirectShape>());
            AlignmentStatesManager.ActiveState = null;
        }

        [Fact]
        public void Structure_PresentationCurvesRunTheWholePathInOrder()
        {
            var structure = new AlignmentStructure(Path(new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 10, 0)));

            var curves = structure.GetPresentationCurves();

            Assert.Equal(20, structure.TrajectoryLength, 6);
            Assert.True(new XYZ(0, 0, 0).IsAlmostEqualTo(curves.First().GetEndPoint(0).Flat(0)));
            Assert.True(new XYZ(10, 10, 0).IsAlmostEqualTo(curves.Last().GetEndPoint(1).Flat(0)));
            Assert.Equal(20, curves.Sum(c => c.GetEndPoint(0).Flat(0).DistanceTo(c.GetEndPoint(1).Flat(0))), 6);
            Assert.All(structure.TrajectoryCurves, tc => Assert.True(tc.isApplicable));
        }

        [Fact]
        public void Structure_FromStoredCurves_TakesItsElevationsFromTheProfile()
        {
            var plan = new List<JSONCurve> { new JSONLine(Line.CreateBound(new XYZ(0, 0, 0), new XYZ(10, 0, 0))), new JSONLine(Line.CreateBound(new XYZ(10, 0, 0), new XYZ(10, 10, 0))) };
            var profile = new List<JSONCurve> { new JSONLine(Line.CreateBound(new XYZ(0, 0, 0), new XYZ(20, 5, 0))) };

            var structure = new AlignmentStructure(plan, profile);

            Assert.Equal(20, structure.TrajectoryLength, 6);
            Assert.Equal(2.5, structure.GetPointByNormalizatedParameter(0.5, out _).Z, 3);
            Assert.Equal(5, structure.GetPresentationCurves().Last().GetEndPoint(1).Z, 3);
        }

        [Fact]
        public void Structure_Clone_HasControlLinesOfTheClone()
        {
            var structure = new AlignmentStructure(Path(new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 10, 0)));

            var clone = structure.Clone();

            Assert.NotEmpty(clone.ControlLines);
            Assert.All(clone.ControlLines, line => Assert.Same(clone, line.AlignmentStructure));
        }

        [Fact]
        public void Structure_FromPreviewPointsThatMakeNoLine_IsEmpty()
        {
            var points = new List<ControlPointData> { new ControlPointData { Position = new XYZ(1, 1, 0) }, new ControlPointData { Position = new XYZ(1, 1, 0) } };

            Assert.Empty(new AlignmentStructure(points).ControlPoints);
        }

        [Fact]
        public void TessellateOnLines_AClosedLoopWithAnArc_GivesAClosedLoopOfLines()
        {
            var loop = CurveLoop.Create(new List<Curve> { Line.CreateBound(new XYZ(-1, 0, 0), new XYZ(1, 0, 0)), Arc.Create(new XYZ(1, 0, 0), new XYZ(-1, 0, 0), new XYZ(0, 1, 0)) });

            CurveLoop lines = loop.TessellateOnLines();

            Assert.All(lines, c => Assert.IsType<Line>(c));
            Assert.False(lines.IsOpen());
        }

        [Fact]
        public void RebuildCrossSectionGeometry_ASlopeSectionGivesTheSurfaceAndItsOutline()
        {
            var alignment = new EnvAlignment { Structure = new AlignmentStructure(Path(new XYZ(0, 0, 0), new XYZ(20, 0, 0))) };
            alignment.CrossSections.Add(new CrossSection(0.5, CrossProfileFactory.CreateCrossSlopeProfile(6, 0)));

            alignment.RebuildCrossSectionGeometry(false);

            Assert.NotEmpty(alignment.ReferenceSurfaceGeometry.OfType<Solid>());
            var contour = Assert.Single(AlignmentStorage.GetReferenceSurfaceContours(new Document(), alignment));
            Assert.Equal(52, contour.GetExactLength(), 1);
        }

        [Fact]
        public void ReferenceSurfacePoints_AreTheSurfaceCornersOncePerPlanPosition()
        {
            var box = GeometryCreationUtilities.CreateExtrusionGeometry(
                new List<CurveLoop> { Path(new XYZ(0, 0, 0), new XYZ(4, 0, 0), new XYZ(4, 2, 0), new XYZ(0, 2, 0), new XYZ(0, 0, 0)) }, XYZ.BasisZ, 1);
            var alignment = new EnvAlignment { Structure = new AlignmentStructure(), ReferenceSurfaceGeometry = new List<GeometryObject> { box } };

            var points = AlignmentStorage.CalculateReferenceSurfacePoints(alignment);

            Assert.Equal(4, points.Count);
            Assert.Contains(points, p => p.X == 4 && p.Y == 2);
        }
    }

    // The tool's jobs, behind the commands' licence check: the application's start, the session the editor opens on and
    // the stored sections the terrain command reads.
    public class AlignmentCreatorJobsTests
    {
        [Fact]
        public void Application_RegistersItsWarningsAndRecordsEachFamilyLoadedLaterOnce()
        {
            var host = new UIControlledApplication();
            var doc = new Document();

            Assert.Equal(Result.Succeeded, new AlignmentCreatorExternalApplication().OnStartup(host));
            host.ControlledApplication.RaiseFamilyLoadedIntoDocument(doc, "Road profile", "road.rfa");
            host.ControlledApplication.RaiseFamilyLoadedIntoDocument(doc, "Road profile", "road.rfa");

            Assert.NotNull(FailureDefinition.Find(AlignmentCreator.FailureDefinitions.FirstFailureId));
            Assert.Single(CrossProfileFactory.PendingFamilyNames, "Road profile");
        }

        // The editor's session (AlignmentSetup.Initialize) opens its WPF window, which does not load here.
        [Fact]
        public void Creation_WithoutTheAlignmentModelBesideTheHost_ShowsTheActivationWarningInsteadOfTheEditor()
        {
            Assert.False(AlignmentFactory.Init(new Document()));
        }

        [Fact]
        public void Extract_ReadsBackTheSectionsStoredOnTheAlignmentShape()
        {
            var doc = new Document();
            DirectShape shape;
            using (var t = new Transaction(doc))
            {
                t.Start("shape");
                shape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                t.Commit();
            }
            var alignment = new EnvAlignment { Structure = new AlignmentStructure(CurveLoop.Create(new List<Curve> { Line.CreateBound(XYZ.Zero, new XYZ(20, 0, 0)) })) };
            alignment.CrossSections.Add(new CrossSection(0.5, CrossProfileFactory.CreateCrossSlopeProfile(6, 0)));

            AlignmentStorage.SetData(shape, alignment, new List<List<XYZ>>());

            Assert.Contains(AlignmentStorage.CrossSectionsStorageGuid, shape.GetEntitySchemaGuids());
            var section = Assert.Single(AlignmentStorage.GetCrossSections(shape));
            Assert.True(section.IsEnabled);
            Assert.Equal(0.5, section.NormalizedParameter, 6);
        }
    }
}
