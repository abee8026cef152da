using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Misc;
using Xunit;

namespace EnvLoader.Tests
{
    public class CurveDrawerNSTests
    {
        // The copy-paste manager as the loader starts it: the host's Copy to Clipboard keeps the selected element's
        // geometry, and the curve provider hands it out projected onto the working plane (line and polyline
        // segments; the polyline's too-short segment and the point are dropped).
        [Fact]
        public void CopyToClipboard_KeepsTheSelection_AndTheCurveProviderHandsOutItsCurvesOnThePlane()
        {
            var uiApp = new UIControlledApplication();
            new CopyPastemanagerNS.ExternalApplication().OnStartup(uiApp);
            var doc = new Document();
            DirectShape shape;
            using (var t = new Transaction(doc, "shape"))
            {
                t.Start();
                shape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                shape.SetShape(new List<GeometryObject>
                {
                    Line.CreateBound(new XYZ(0, 0, 2), new XYZ(10, 0, 2)),
                    PolyLine.Create(new[] { new XYZ(0, 0, 0), new XYZ(0, 5, 0), new XYZ(0, 5.001, 0), new XYZ(3, 5, 0) }),
                    Point.Create(new XYZ(1, 1, 1))
                });
                t.Commit();
            }
            new UIDocument(doc).Selection.SetElementIds(new[] { shape.Id });
            uiApp.Bindings.Single(b => b.RevitCommandId == RevitCommandId.LookupPostableCommandId(PostableCommand.CopyToClipboard)).RaiseBeforeExecuted(doc);

            var projector = new SketchPlaneProjector(null);
            projector.Project3(null, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero));
            var provider = new CurveProvider(projector);
            provider.LoadCurves(new UIApplication(new Application()));
            IList<Curve> curves = provider.LoadCurves();

            Assert.Equal(3, curves.Count);
            Assert.True(curves[0].GetEndPoint(1).IsAlmostEqualTo(new XYZ(10, 0, 0)));
            Assert.True(curves[2].GetEndPoint(1).IsAlmostEqualTo(new XYZ(3, 5, 0)));
        }

        // Stored curves win over the listener and signal the change; an empty list stores nothing and signals nothing.
        [Fact]
        public void StoredCurvesWinOverTheListener_AnEmptyListIsIgnored()
        {
            var provider = new CurveProvider(null);
            provider.LoadCurves(new UIApplication(new Application()));
            int changes = 0;
            provider.LoadCurves(() => changes++);
            provider.LoadCurves(new List<Curve>());
            Assert.Equal(0, changes);
            var stored = Line.CreateBound(XYZ.Zero, XYZ.BasisX);
            provider.LoadCurves(new List<Curve> { stored });
            Assert.Equal(1, changes);
            Assert.Same(stored, Assert.Single(provider.LoadCurves()));
        }

        // The spiral parameter follows radius and length (A = sqrt(R * L)), and a length follows its parameter back.
        [Fact]
        public void CurveSettings_SyncsSpiralParametersWithRadiusAndLengths()
        {
            var settings = new CurveSettings { CurveRadius = 400 };
            settings.SpiralInLength = 100;
            Assert.Equal(200, settings.SpiralInValue, 6);
            settings.SpiralOutValue = 100;
            Assert.Equal(25, settings.SpiralOutLength, 6);
        }

        // A copy equals its original, keeps the spiral parameters as they are, and holds the plain arc as a clothoid spiral.
        [Fact]
        public void CurveSettings_CloneKeepsValues_AndArcIsHeldAsClothoid()
        {
            var settings = new CurveSettings { CurveRadius = 400, CurveType = AssociatedSpiralType.Arc };
            settings.SpiralInLength = 100;
            settings.SpiralOutValue = 50;
            CurveSettings copy = settings.Clone();
            Assert.Equal(settings, copy);
            Assert.Equal(200, copy.SpiralInValue, 6);
            Assert.Equal(BralaVik.Common.SpiralType.Clothoid, copy.InscribedCreationOptions.SpiralType);
            copy.CurveRadius = 100;
            Assert.NotEqual(settings, copy);
        }
            private static ExternalCommandData CommandData(Document doc) =>
            new ExternalCommandData(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) });

        private static Document DocumentOnAPlan()
        {
            var doc = new Document();
            doc.ActiveView = doc.AddElement(new ViewPlan());
            return doc;
        }

        // The drawer's application starts its version check through the drawer's container: a 2026 host whose build
        // string has the date-and-time form gets the new intersection method.
        [Fact]
        public void ExternalApp_StartsTheVersionCheckThroughTheContainer()
        {
            var app = new CurveDrawerNS.ExternalAppNS.ExternalApp();
            var host = new ControlledApplication { VersionNumber = "2026", VersionBuild = "20250306_1515(x64)" };
            Assert.Equal(Result.Succeeded, app.OnStartup(new UIControlledApplication(host)));
            Assert.True(ServiceLocator.Get<IVersionChecker>().IsNewCurveIntersectionMethodAvailable());
        }

        // With an offset of 1 ft, a segment whose offset line ends on the previous line leaves nothing once trimmed: it is refused.
        [Fact]
        public void LineTool_RefusesASegmentThatTrimmingLeavesEmpty()
        {
            var doc = DocumentOnAPlan();
            var uiApp = CommandData(doc).Application;
            ServiceLocator.Get<IElementProcessor>().Process(uiApp);
            ServiceLocator.Get<IViewProjector>().Project3(null, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero));
            ServiceLocator.Get<IUnitFormatter>().Convert(doc);
            ServiceLocator.Get<ICurveTypeSelector>().Apply(ModifyMode.DrawCurve);
            var panel = (AlignmentPanelViewModel)ServiceLocator.Get<IPluginHost>().Configure(doc, Plugin.Ultimate);
            panel.OffsetVisibility = System.Windows.Visibility.Visible;
            panel.OffsetString = "1";
            var previous = new CurveEndpoint(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)));
            previous.SetElement(doc.ActiveView);
            doc.PickedPoints.Enqueue(new XYZ(10 + System.Math.Sqrt(0.5), System.Math.Sqrt(0.5), 0));

            Assert.False(new CurveDrawingTool(uiApp).AllowSelection(previous));
        }

        // The coordinate transformer test asks for a point; the host's cancelled pick ends it as cancelled.
        [Fact]
        public void CoordinateTransformerTest_EndsCancelledWhenThePickIsCancelled()
        {
            string message = "";
            var result = new CurveDrawerNS.TestExternalCommandsNS.CoordinateTransformerTestExtCommand().Execute(CommandData(DocumentOnAPlan()), ref message, new ElementSet());
            Assert.Equal(Result.Cancelled, result);
        }

        // The direct context test shows any failure itself and reports success; a cancelled pick draws nothing.
        [Fact]
        public void DirectContextTest_ReportsSuccess_AndDrawsNothingWithoutAPick()
        {
            var doc = DocumentOnAPlan();
            int before = new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).GetElementCount();
            string message = "";
            var result = new CurveDrawerNS.TestExternalCommandsNS.DirectContextForCurveFormReference().Execute(CommandData(doc), ref message, new ElementSet());
            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(before, new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).GetElementCount());
        }

        // The drawing session and the window test build the drawer's selection provider, whose mark storage and
        // element remover name their schema and failure ids through hidden strings: the key text is no GUID.
        [Fact]
        public void SimpleTest_EndsAtTheHiddenStringGuidOfTheSelectionProvider()
        {
            string message = "";
            var ex = Record.Exception(() => new CurveDrawerNS.TestExternalCommandsNS.SimpleTestExternalCommand().Execute(CommandData(DocumentOnAPlan()), ref message, new ElementSet()));
            Assert.IsType<System.FormatException>(Innermost(ex));
        }

        [Fact]
        public void WindowTest_EndsAtTheHiddenStringGuidOfTheSelectionProvider()
        {
            string message = "";
            var ex = Record.Exception(() => new CurveDrawerNS.TestExternalCommandsNS.WindowTestExternalCommand().Execute(CommandData(DocumentOnAPlan()), ref message, new ElementSet()));
            Assert.IsType<System.FormatException>(Innermost(ex));
        }

        private static System.Exception Innermost(System.Exception ex)
        {
            Assert.NotNull(ex);
            while (ex.InnerException != null) ex = ex.InnerException;
            return ex;
        }

        // The curve factory makes a Hermite spline or a NURBS curve through the points; other types give none.
        [Fact]
        public void CurveFactory_MakesHermiteAndNurbs_OtherTypesGiveNone()
        {
            var points = new List<XYZ> { XYZ.Zero, new XYZ(1, 1, 0), new XYZ(2, 0, 0) };
            Assert.IsType<HermiteSpline>(new CurveFactory2(points, EnvCurveType.Hermite).CreateCurve());
            Assert.IsType<NurbSpline>(new CurveFactory2(points, EnvCurveType.Nurb).CreateCurve());
            Assert.Null(new CurveFactory2(points, EnvCurveType.Line).CreateCurve());
        }

        // A view without a fitting work plane gets one of its own: through its origin, facing the viewer.
        [Fact]
        public void DocumentSetup_GivesTheActiveViewAWorkPlaneFacingTheViewer()
        {
            var doc = DocumentOnAPlan();
            doc.ActiveView.Origin = new XYZ(1, 2, 3);
            new AppGuidProvider().Setup(doc);
            var plane = doc.ActiveView.SketchPlane.GetPlane();
            Assert.True(plane.Normal.IsAlmostEqualTo(doc.ActiveView.ViewDirection));
            Assert.True(plane.Origin.IsAlmostEqualTo(new XYZ(1, 2, 3)));
        }

        // The line filter takes shapes that hold a line and leaves those that hold only an arc.
        [Fact]
        public void LineFilter_TakesLinesOnly()
        {
            var doc = new Document();
            DirectShape line, arc;
            using (var t = new Transaction(doc, "shapes"))
            {
                t.Start();
                line = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                line.SetShape(new List<GeometryObject> { Line.CreateBound(XYZ.Zero, XYZ.BasisX) });
                arc = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                arc.SetShape(new List<GeometryObject> { Arc.Create(XYZ.Zero, 1, 0, 1, XYZ.BasisX, XYZ.BasisY) });
                t.Commit();
            }
            var filter = new CurveSelectionFilter3();
            Assert.True(filter.AllowElement(line));
            Assert.False(filter.AllowElement(arc));
        }

        // A line 3 ft beside a parallel reference moves onto the reference's line, not one foot towards it.
        [Fact]
        public void AlignCalculator_MovesAParallelLineOntoTheReferenceLine()
        {
            var reference = Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0));
            var target = Line.CreateBound(new XYZ(2, 3, 0), new XYZ(5, 3, 0));

            var aligned = new CurveAlignmentCalculator().GetTransformedCurve(new Document(), reference, target);

            Assert.Equal(0, aligned.GetEndPoint(0).Y, 4);
        }

        // Rebuilding an arc of radius 2 through (-1,0,0) and (1,0,0) keeps the arc nearer the given point.
        [Fact]
        public void ArcTool_KeepsTheArcNearerThePoint()
        {
            var third = new CurveDrawingTool4(null).BuildArcFromPoints(new XYZ(-1, 0, 0), new XYZ(1, 0, 0), 2, XYZ.BasisZ, new XYZ(0, -3.7, 0));
            Assert.Equal(-2 - System.Math.Sqrt(3), third.Y, 4);
        }

        // An unbound line trimmed by a circle is bounded at its two crossings.
        [Fact]
        public void Trimmer_BoundsAnUnboundLineAtItsTwoCrossings()
        {
            var circle = Arc.Create(new XYZ(10, 0, 0), 1, 0, 2 * System.Math.PI, XYZ.BasisX, XYZ.BasisY);
            var trimmed = new CurveTrimmer(new Document(), circle).TrimCurveWithFallback(Line.CreateUnbound(XYZ.Zero, XYZ.BasisX), new XYZ(10, 0, 0), new XYZ(10, 0, 0));
            Assert.Equal(9, trimmed.GetEndPoint(0).X, 4);
            Assert.Equal(11, trimmed.GetEndPoint(1).X, 4);
        }

        // A line picked in a model linked 100 ft east lands 100 ft east in the host.
        [Fact]
        public void CurveResolver_MovesALinkedCurveByTheLinkTransform()
        {
            var doc = DocumentOnAPlan();
            new AppGuidProvider().Setup(doc);
            var linkDoc = new Document();
            DirectShape shape;
            using (var t = new Transaction(linkDoc, "shape"))
            {
                t.Start();
                shape = DirectShape.CreateElement(linkDoc, new ElementId(BuiltInCategory.OST_GenericModel));
                t.Commit();
            }
            var link = doc.AddElement(new RevitLinkInstance(linkDoc, Transform.CreateTranslation(new XYZ(100, 0, 0))));
            var resolver = new CurveResolver();
            resolver.Resolve(CommandData(doc).Application);
            var curve = Assert.Single(resolver.Resolve(new Reference(shape, Line.CreateBound(XYZ.Zero, XYZ.BasisX)).CreateLinkReference(link)));
            Assert.Equal(100, curve.GetEndPoint(0).X, 4);
        }

        // A view whose work plane is the drawer's tilted plane suits the drawer.
        [Fact]
        public void Projector_AcceptsAViewOnTheSameTiltedPlane()
        {
            var plane = Plane.CreateByNormalAndOrigin(new XYZ(1, 0, 1).Normalize(), new XYZ(1, 2, 3));
            var projector = new SketchPlaneProjector(null);
            projector.Project3(null, plane);
            var doc = DocumentOnAPlan();
            doc.ActiveView.SketchPlane = SketchPlane.Create(doc, plane);

            Assert.True(projector.Project4(doc.ActiveView));
        }

        // A view without a work plane grid still gets the new work plane.
        [Fact]
        public void SketchPlaneResetter_AlignsAViewWithoutASketchGrid()
        {
            var doc = DocumentOnAPlan();
            doc.ActiveView.SketchPlane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero));
            ServiceLocator.Get<IGeometryAssigner>().AssignGeometry(doc);

            new SketchPlaneResetter().AlignToPlane(doc.ActiveView, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, 5)));

            Assert.Equal(5, doc.ActiveView.SketchPlane.GetPlane().Origin.Z, 6);
        }
    }
}
