using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitSectionPropertyLines.Entities;
using RevitSectionPropertyLines.Entities.Lines;
using RevitSectionPropertyLines.Entities.SectionLineBuilderNS;
using RevitSectionPropertyLines.Entities.Storage;
using RevitSectionPropertyLines.Entities.Storage.LineStyleStorageNS;
using RevitSectionPropertyLines.Entities.Transactions;
using RevitSectionPropertyLines.IoC;
using Xunit;

namespace EnvLoader.Tests
{
    public class RevitSectionPropertyLinesTests
    {
        /// <summary>
        /// A project with levels at 0 and 12, a property line whose sketch has lines crossing the
        /// section plane (y = 0) at x = 10 and x = 20 and one running beside it (or only the first), a
        /// line style, and the section view looking north through y = 0.
        /// </summary>
        private sealed class Project
        {
            public readonly Document Doc = new Document();
            public readonly PropertyLine PropertyLine;
            public readonly List<ModelLine> Sketch = new List<ModelLine>();
            public readonly GraphicsStyle Style;
            public readonly ViewSection Section;

            public Project(int sketchLines = 3)
            {
                Level.Create(Doc, 0);
                Level.Create(Doc, 12);
                PropertyLine = Doc.AddElement(new PropertyLine());
                foreach (var (a, b) in new[] { (new XYZ(10, -5, 0), new XYZ(10, 5, 0)), (new XYZ(20, -5, 0), new XYZ(20, 5, 0)), (new XYZ(30, 5, 0), new XYZ(40, 5, 0)) }.Take(sketchLines))
                {
                    var line = Line.CreateBound(a, b);
                    Sketch.Add(Doc.AddElement(new ModelLine { GeometryCurve = line, Location = new LocationCurve(line), Category = new Category(BuiltInCategory.OST_SketchLines), DependsOnId = PropertyLine.Id }));
                }
                Style = Doc.AddElement(new GraphicsStyle { Name = "Property lines" });
                var crop = Transform.Identity;
                crop.BasisY = XYZ.BasisZ;
                crop.BasisZ = -XYZ.BasisY;
                Section = Doc.AddElement(new ViewSection
                {
                    CropBox = new BoundingBoxXYZ { Transform = crop, Min = new XYZ(-50, 0, 0), Max = new XYZ(50, 30, 20) },
                    ViewDirection = -XYZ.BasisY,
                    UpDirection = XYZ.BasisZ,
                    RightDirection = XYZ.BasisX
                });
                Section.AddParameter(new Parameter(new InternalDefinition("Far Clip Offset", BuiltInParameter.VIEWER_BOUND_OFFSET_FAR), StorageType.Double)).Set(20.0);
            }

            /// <summary>What the facade does once the licence is taken: store the style, draw the lines.</summary>
            public void DrawLines()
            {
                using (var transaction = IoCContainer.MainResolve<ITransactionFactory>().StartTransaction(Doc, "Create property lines"))
                {
                    LineStyleStorage.SetToDoc(Doc, Style.Id);
                    LineStyleStorage.SetToView(Section, Style.Id);
                    IoCContainer.MainResolve<ISectionLineBuilder>().RebuildOnViews(Doc, new List<View> { Section }, true);
                    transaction.Commit();
                }
            }

            public List<DetailLine> Lines() => Doc.Elements.OfType<DetailLine>().OrderBy(l => l.GeometryCurve.GetEndPoint(0).X).ToList();

            public void MoveSketchLine(int index, double x)
            {
                var line = Line.CreateBound(new XYZ(x, -5, 0), new XYZ(x, 5, 0));
                Sketch[index].GeometryCurve = line;
            }
        }

        private static IUpdater Updater(string name) => UpdaterRegistry.GetRegisteredUpdaters().Single(u => u.GetUpdaterName() == name);

        private static void Run(Document doc, IUpdater updater, ICollection<ElementId> modified = null)
        {
            using (var transaction = new Transaction(doc, "edit"))
            {
                transaction.Start();
                updater.Execute(new UpdaterData(doc, null, modified, null));
                transaction.Commit();
            }
        }

        [Fact]
        public void Command_StopsAtTheLicenceRefusal()
        {
            var project = new Project();
            project.Doc.ActiveView = project.Section;
            var uiapp = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(project.Doc) };
            var message = string.Empty;
            var count = project.Doc.Elements.Count();

            Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() =>
                new RevitSectionPropertyLines.Commands.CreateSectionPropertyLinesCommand().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.Equal(count, project.Doc.Elements.Count());
        }

        [Fact]
        public void CreatePropertyLines_DrawsAVerticalLineWhereTheSketchCrossesTheSection()
        {
            var project = new Project();

            project.DrawLines();

            var lines = project.Lines();
            Assert.Equal(2, lines.Count);
            // Through the model's levels (0 to 12), one unit more each way; the measuring grid is rolled back.
            Assert.True(lines[0].GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(new XYZ(10, 0, -1)));
            Assert.True(lines[0].GeometryCurve.GetEndPoint(1).IsAlmostEqualTo(new XYZ(10, 0, 13)));
            Assert.True(lines[1].GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(new XYZ(20, 0, -1)));
            Assert.Empty(project.Doc.Elements.OfType<Grid>());
            Assert.All(lines, l => Assert.Equal(project.Section.Id, l.OwnerViewId));
            Assert.All(lines, l => Assert.Same(project.Style, l.LineStyle));
            var storage = IoCContainer.MainResolve<ISectionPropertyProjectionLineStorage>();
            Assert.Equal(project.Sketch[0].Id, storage.GetPropertyLineSketchLine(lines[0]));
            Assert.Equal(project.Sketch[1].Id, storage.GetPropertyLineSketchLine(lines[1]));
            Assert.Equal(project.Style.Id, LineStyleStorage.GetFromDoc(project.Doc));
        }

        [Fact]
        public void RebuildOnViews_DrawsNoLinesOnAChangedSectionThatHadNone()
        {
            var project = new Project();
            project.DrawLines();
            var other = project.Doc.AddElement(new ViewSection { CropBox = project.Section.CropBox, ViewDirection = -XYZ.BasisY, UpDirection = XYZ.BasisZ, RightDirection = XYZ.BasisX });
            other.AddParameter(new Parameter(new InternalDefinition("Far Clip Offset", BuiltInParameter.VIEWER_BOUND_OFFSET_FAR), StorageType.Double)).Set(20.0);

            using (var transaction = new Transaction(project.Doc, "edit"))
            {
                transaction.Start();
                LineStyleStorage.SetToView(other, project.Style.Id);
                IoCContainer.MainResolve<ISectionLineBuilder>().RebuildOnViews(project.Doc, new List<View> { project.Section, other }, false);
                transaction.Commit();
            }

            Assert.All(project.Lines(), l => Assert.Equal(project.Section.Id, l.OwnerViewId));
        }

        [Fact]
        public void CreatePropertyLines_TheLicenceRefusalIsReportedAndNothingIsDrawn()
        {
            var project = new Project();
            var options = new ViewSectionPropertyLinesCreationOptions(new UIApplication(new Application()), project.Section, project.Style.Id);

            IoCContainer.ApplicationFacade.CreatePropertyLines(options);

            Assert.Empty(project.Lines());
            Assert.False(project.Doc.IsModifiable);
            Assert.Equal(ElementId.InvalidElementId, LineStyleStorage.GetFromView(project.Section));
        }

        [Fact]
        public void IsCommandAvailable_OnlyInSectionsAndElevationsStandingUpright()
        {
            var project = new Project();
            var uiapp = new UIApplication(new Application());
            var command = new RevitSectionPropertyLines.Commands.CreateSectionPropertyLinesCommand();
            Assert.False(command.IsCommandAvailable(uiapp, new CategorySet()));

            uiapp.ActiveUIDocument = new UIDocument(project.Doc);
            project.Doc.ActiveView = project.Section;
            Assert.True(command.IsCommandAvailable(uiapp, new CategorySet()));
            project.Section.UpDirection = new XYZ(0, 1, 1).Normalize();
            Assert.False(command.IsCommandAvailable(uiapp, new CategorySet()));
            project.Doc.ActiveView = project.Doc.AddElement(new ViewPlan { UpDirection = XYZ.BasisZ });
            Assert.False(command.IsCommandAvailable(uiapp, new CategorySet()));
        }

        [Fact]
        public void Startup_RegistersTheUpdaters_WhichFollowTheSketchAndStandDownDuringASync()
        {
            var host = new UIControlledApplication(new ControlledApplication());
            var application = new RevitSectionPropertyLines.RevitApplication();
            Assert.Equal(Result.Succeeded, application.OnStartup(host));
            try
            {
                var names = new[] { "SectionPropertyLineUpdater", "Fire property lines updater", "Fire property lines change updater", "Fire property lines delete updater.",
                    "Fire property lines section projection sketch line change updater.", "Fire property lines section projection line style updater." };
                Assert.All(names, n => Assert.Single(UpdaterRegistry.GetTriggers(Updater(n).GetUpdaterId())));

                var project = new Project();
                project.DrawLines();
                project.MoveSketchLine(0, 15);
                var change = Updater("Fire property lines change updater");

                host.ControlledApplication.RaiseSynchronizing(project.Doc, false);
                Run(project.Doc, change, new List<ElementId> { project.PropertyLine.Id });
                Assert.Equal(10, project.Lines()[0].GeometryCurve.GetEndPoint(0).X, 9);

                host.ControlledApplication.RaiseSynchronizing(project.Doc, true);
                Run(project.Doc, change, new List<ElementId> { project.PropertyLine.Id });
                var lines = project.Lines();
                Assert.Equal(2, lines.Count);
                Assert.Equal(15, lines[0].GeometryCurve.GetEndPoint(0).X, 9);
                Assert.Equal(20, lines[1].GeometryCurve.GetEndPoint(0).X, 9);
            }
            finally
            {
                Assert.Equal(Result.Succeeded, application.OnShutdown(host));
            }
            Assert.DoesNotContain(UpdaterRegistry.GetRegisteredUpdaters(), u => u.GetUpdaterName() == "Fire property lines change updater");
        }

        [Fact]
        public void DeleteUpdater_RemovesUnlinkedLinesAndTheStyleMarkerOfAViewLeftEmpty()
        {
            var project = new Project();
            DetailCurve orphan, plain;
            using (var transaction = new Transaction(project.Doc, "setup"))
            {
                transaction.Start();
                LineStyleStorage.SetToView(project.Section, project.Style.Id);
                orphan = project.Doc.Create.NewDetailCurve(project.Section, Line.CreateBound(new XYZ(5, 0, 0), new XYZ(5, 0, 10)));
                IoCContainer.MainResolve<ISectionPropertyProjectionLineStorage>().SetEntity(orphan, ElementId.InvalidElementId);
                plain = project.Doc.Create.NewDetailCurve(project.Section, Line.CreateBound(new XYZ(6, 0, 0), new XYZ(6, 0, 10)));
                transaction.Commit();
            }
            var delete = new RevitSectionPropertyLines.Entities.Updaters.UpdatersEntities.PropertyLineDeleteUpdater();
            delete.Register(new UIControlledApplication(new ControlledApplication()));
            try
            {
                Run(project.Doc, Updater("Fire property lines delete updater."));
            }
            finally
            {
                delete.Unregister();
            }

            Assert.False(orphan.IsValidObject);
            Assert.True(plain.IsValidObject);
            Assert.Equal(ElementId.InvalidElementId, LineStyleStorage.GetFromView(project.Section));
        }

        [Fact]
        public void SketchUpdater_MovesTheLineOfAMovedSketchLine()
        {
            var project = new Project(1);
            project.DrawLines();
            project.MoveSketchLine(0, 15);

            Run(project.Doc, IoCContainer.MainResolve<RevitSectionPropertyLines.Entities.Updaters.IPropertyLineProjectedSketchUpdater>());

            var line = project.Lines().Single();
            Assert.Equal(15, line.GeometryCurve.GetEndPoint(0).X, 9);
        }

        [Fact]
        public void SketchLineCheck_ALineCountsWhileItsSketchLineCrossesTheViewDepth()
        {
            var project = new Project();
            project.DrawLines();
            var collector = IoCContainer.MainResolve<IPropertyLineSketchLinesCollector>();
            var line = project.Lines()[0];
            Assert.True(collector.IsValidSketchProjectionDetailIne(line));

            // Turned to run along the section, the sketch line no longer crosses it.
            project.Sketch[0].GeometryCurve = Line.CreateBound(new XYZ(10, -5, 0), new XYZ(20, -5, 0));
            Assert.False(collector.IsValidSketchProjectionDetailIne(line));
            // Deeper than the far clip (20), it is out of the view.
            project.Sketch[0].GeometryCurve = Line.CreateBound(new XYZ(10, 25, 0), new XYZ(10, 30, 0));
            Assert.False(collector.IsValidSketchProjectionDetailIne(line));

            project.Doc.Delete(project.Sketch[0].Id);
            Assert.False(collector.IsValidSketchProjectionDetailIne(line));
        }
    }
}
