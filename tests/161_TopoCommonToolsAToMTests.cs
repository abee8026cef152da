using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using RTree;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectContextVisualisatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleContourUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleRegionFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.ParametersCopierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.FailureProssorFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.TopoFailurePrePocessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.LineMeasureAddingUpdaterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IniViewStateProviderNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ToposolidNewPointsWillBeAddedMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;
using Xunit;

namespace EnvLoader.Tests
{
    /// <summary>
    /// The topography tool's shared working classes of CommonToolsNS (A–M): the line-measure updater and the rules it and the modes rest on.
    /// </summary>
    public class TopoCommonToolsAToMTests
    {
        // A crease too short to be valid ignores a prehighlight, as it ignores a highlight.
        [Fact]
        public void EnvCrease_TooShort_IgnoresPreHighlight()
        {
            var crease = new EnvCrease(new Document(), XYZ.Zero, new XYZ(0.0005, 0, 0), 1, ElementId.InvalidElementId);

            Assert.False(crease.IsValid);
            crease.PreHighlight();
        }

        // The question before points are added to a toposolid offers OK, so the user can go on.
        [Fact]
        public void ToposolidNewPointsWillBeAddedMessage_AnsweredWithItsDefault_LetsTheUserGoOn()
        {
            Assert.True(new ToposolidNewPointsWillBeAddedMessage().Post());
        }

        // Two meshes that share an edge unite into one vertex list holding both triangles.
        [Fact]
        public void MeshUniter_UnitesTwoMeshesSharingAnEdge_IntoFourPointsAndTwoFacets()
        {
            var first = new Mesh(new List<XYZ> { new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(0, 1, 0) }, new[] { (0, 1, 2) });
            var second = new Mesh(new List<XYZ> { new XYZ(1, 0, 0), new XYZ(1, 1, 0), new XYZ(0, 1, 0) }, new[] { (0, 1, 2) });

            var (vertices, facets) = new MeshUniter(new RTreeXYZComparer()).Unite(new Document(), new List<Mesh> { first, second });

            Assert.Equal(4, vertices.Count);
            Assert.Equal(2, facets.Count);
        }

        // The line-measure updater registers under its fixed id with a trigger on annotations, and keeps nothing while no id pick runs.
        [Fact]
        public void LineMeasureAddingUpdater_WatchesAnnotations_AndKeepsNothingOutsideTheIdPick()
        {
            var updater = new LineMeasureAddingUpdater(null);
            updater.Register(new UIControlledApplication());
            try
            {
                var registered = UpdaterRegistry.GetRegisteredUpdaters().Single(u => u.GetUpdaterName() == nameof(LineMeasureAddingUpdater));
                Assert.Equal(new Guid(Consts.LineMeasureTextUpdaterUniqueId), registered.GetUpdaterId().GetGUID());
                var (filter, _) = Assert.Single(UpdaterRegistry.GetTriggers(registered.GetUpdaterId()));
                var doc = new Document();
                var note = doc.AddElement(new FamilyInstance { Category = new Category(BuiltInCategory.OST_GenericAnnotation) });
                Assert.True(filter.PassesFilter(note));
                Assert.False(filter.PassesFilter(doc.AddElement(new Wall())));

                registered.Execute(new UpdaterData(doc, null, new[] { note.Id }, null));
                Assert.Equal(ElementId.InvalidElementId, updater.GetElementId());
            }
            finally
            {
                updater.UnRegister();
            }
        }

        // Each line style the tool draws with is built once per document and handed to curves under the enum's names.
        [Fact]
        public void InterfaceManager_GivesACurveTheStyleBuiltForItsKind()
        {
            var doc = new Document();
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            var manager = new InterfaceManager(null);
            using (var t = new Transaction(doc))
            {
                t.Start("styles");
                manager.Init(uiapp, null);
                t.Commit();
            }

            var line = Line.CreateBound(XYZ.Zero, new XYZ(1, 0, 0));
            manager.SetLineStyle(line, InnerLineStyle.Crease);
            Assert.Equal("ED volume line", ((GraphicsStyle)doc.GetElement(line.GraphicsStyleId)).GraphicsStyleCategory.Name);
            manager.SetLineStyle(line, InnerLineStyle.PrehighlightCrease);
            Assert.Equal("ED modification line", ((GraphicsStyle)doc.GetElement(line.GraphicsStyleId)).GraphicsStyleCategory.Name);
        }

        // The overlay's draw server is added to the draw service before it is made active, so a session's start draws it.
        [Fact]
        public void DirectContextVisualisator_Start_MakesItsServerActive()
        {
            var service = (MultiServerService)ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService);
            var visualisator = IoCContainer.ResolveMain<IDirectContextVisualisator>();
            try
            {
                visualisator.Start(new UIDocument(new Document()));
                Assert.Contains(((IExternalServer)visualisator).GetServerId(), service.GetActiveServerIds());
            }
            finally
            {
                visualisator.Stop();
            }
        }

        // A view's template is taken off before its line categories are shown, as the template would lock them.
        [Fact]
        public void IniViewStateProvider_ViewWithATemplate_ShowsItsHiddenLines()
        {
            var doc = new Document();
            var view = doc.AddElement(new ViewPlan());
            var lines = doc.Settings.Categories[BuiltInCategory.OST_Lines];
            view.SetCategoryHidden(lines.Id, true);
            view.ViewTemplateId = doc.AddElement(new ViewPlan { IsTemplate = true }).Id;

            IoCContainer.ResolveMain<IIniViewStateProvider>().SetViews(doc, new List<View> { view }, new List<ElementId> { lines.Id }, new ElementId(BuiltInCategory.OST_Toposolid));

            Assert.False(view.GetCategoryHidden(lines.Id));
        }

        // A topography surface and a toposolid each commit through their own failure preprocessor; other kinds have none.
        [Fact]
        public void FailureProcessorFactory_GivesEachTerrainKindItsPreprocessor_AndRefusesOthers()
        {
            var topo = new TopoFailurePreProccesors();
            var toposolid = new ToposolidFailurePreProcessor();
            var factory = new FailureProcessorFactory(topo, toposolid);

            Assert.Same(topo, factory.Get(TopoElemType.Topography));
            Assert.Same(toposolid, factory.Get(TopoElemType.Toposolid));
            Assert.Throws<ArgumentOutOfRangeException>(() => factory.Get(TopoElemType.Triangulation));
        }

        // A boundary with no points seen from the sketch point gives no visible points.
        [Fact]
        public void VisiblePointsDefiner_WithNoPoints_GivesNone()
        {
            var definer = new VisiblePointsDefiner(null);

            Assert.Empty(definer.Get(new Document(), new List<VisiblePoint>(), new RTree<Curve>(), XYZ.Zero));
        }

        // Two stretches of a notched outline seen from a point below it are joined through that point, cutting off the notch between them.
        [Fact]
        public void VisibleContourUniter_JoinsTwoStretchesThroughTheViewPoint()
        {
            var corners = new[] { new XYZ(0, 0, 0), new XYZ(0, 10, 0), new XYZ(10, 10, 0), new XYZ(10, 0, 0), new XYZ(8, 0, 0), new XYZ(6, 0, 0), new XYZ(6, 5, 0), new XYZ(4, 5, 0), new XYZ(4, 0, 0), new XYZ(2, 0, 0) };
            var loop = new SketchLoop(new Document(), Enumerable.Range(0, 10).Select(i => new SketchCurve(Line.CreateBound(corners[i], corners[(i + 1) % 10]))).ToList());
            var viewPoint = new XYZ(5, -20, 0);
            VisibleContour Stretch(double x) => new VisibleContour(new[] { x, x - 1, x - 2 }.Select(p => new VisiblePoint(new XYZ(p, 0, 0), new XYZ(p + 1, 0, 0), new XYZ(p - 1, 0, 0), loop)).ToList(), viewPoint);

            new VisibleContourUniter().Unite(new Document(), new List<VisibleContour> { Stretch(9), Stretch(3) });

            var expected = new[] { corners[0], corners[1], corners[2], corners[3], new XYZ(9, 0, 0), viewPoint, new XYZ(1, 0, 0) };
            Assert.True(loop.IsValid());
            Assert.Equal(expected.Length, loop.SketchCurves.Count);
            Assert.True(expected.Zip(loop.GetCornerPoints(), (e, a) => e.IsAlmostEqualTo(a, 1e-6)).All(x => x));
        }

        // The area the ear clipper weighs its corners by counts the edge from the last point back to the first.
        [Fact]
        public void GeomUtils_CalculateArea_CountsTheClosingEdge()
        {
            Assert.Equal(2, GeomUtils.CalculateArea(new List<XYZ> { new XYZ(0, 0, 0), new XYZ(2, 0, 0), new XYZ(2, 2, 0) }), 9);
        }

        // Two project parameters on the copy, both without a built-in id, do not stop the built-in values from being copied.
        [Fact]
        public void ParametersCopierWithShared_CopiesBuiltInValues_PastProjectParameters()
        {
            var doc = new Document();
            var t = new Transaction(doc);
            t.Start();
            var source = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
            var copy = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
            t.Commit();
            foreach (var element in new Element[] { source, copy })
            {
                element.AddParameter(new Parameter(new InternalDefinition("Comments", BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS), StorageType.String)).Set(element == source ? "a" : "b");
                element.AddParameter(new Parameter(new InternalDefinition("Phase"), StorageType.String)).Set("p");
                element.AddParameter(new Parameter(new InternalDefinition("Zone"), StorageType.String)).Set("z");
            }

            new ParametersCopierWithShared().Copy(source, copy, new BuiltInParameter[0]);

            Assert.Equal("a", copy.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString());
        }
    }
}
