using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using WizardPickObjects.MultiPickObject;
using WizardPickObjects.MultiPickObject.Entities;
using Xunit;

namespace EnvLoader.Tests
{
    /// <summary>
    /// The pick-objects wizard on stand-in documents, where every pick is cancelled as by Esc.
    /// </summary>
    [Collection("Direct context servers")] // the host's direct-context service, and the servers active in it, are one per process
    public class WizardPickObjectsTests
    {
        private static (Document doc, ViewPlan view, Element wall) NewDocument()
        {
            var doc = new Document();
            var view = doc.AddElement(new ViewPlan());
            doc.ActiveView = view;
            var wall = doc.AddElement(new Element { Location = new LocationCurve(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0))) });
            return (doc, view, wall);
        }

        [Fact]
        public void PreselectedElementsAreHighlightedReportedAndKeptWhenThePickIsCancelled()
        {
            var (doc, view, wall) = NewDocument();
            var processor = new PickProcessor(doc, new PickProcessorOptions(), SelectionMode.Add);
            var reported = new List<Reference>();
            int weightDuringSession = 0;
            processor.SelectionChanged += (s, e) =>
            {
                reported.AddRange(e.References);
                weightDuringSession = view.GetElementOverrides(wall.Id).ProjectionLineWeight;
            };

            processor.Start(new[] { new Reference(wall) });

            Assert.Equal(new[] { wall.Id }, reported.Select(r => r.ElementId));
            Assert.Equal(5, weightDuringSession);
            Assert.Equal(-1, view.GetElementOverrides(wall.Id).ProjectionLineWeight);
            Assert.Equal(new[] { wall.Id }, processor.GetSelectedElements().Select(r => r.ElementId));
            Assert.False(doc.IsModifiable);
        }

        [Fact]
        public void ACancelledPickWithNothingPreselectedGivesNoReferences()
        {
            var (doc, _, _) = NewDocument();
            var processor = new PickProcessor(doc, new PickProcessorOptions(), SelectionMode.Add);

            processor.Start();

            Assert.Empty(processor.GetSelectedElements());
        }

        [Fact]
        public void RollbackAfterSelectionRemovesWhatTheSessionCreated()
        {
            var (doc, _, wall) = NewDocument();
            int before = doc.Elements.Count();
            var options = new PickProcessorOptions { RollbackChangesAfterSelection = true };

            new PickProcessor(doc, options, SelectionMode.Add).Start(new[] { new Reference(wall) });
            int withRollback = doc.Elements.Count();
            new PickProcessor(doc, new PickProcessorOptions(), SelectionMode.Add).Start(new[] { new Reference(wall) });

            Assert.Equal(before, withRollback);
            Assert.True(doc.Elements.Count() > before);
        }

        [Fact]
        public void APreselectedLinkedElementComesBackAsALinkReference()
        {
            var (doc, _, _) = NewDocument();
            var linkDoc = new Document();
            var linked = linkDoc.AddElement(new DirectShape { Category = new Category(BuiltInCategory.OST_GenericModel) });
            linked.SetShape(new List<GeometryObject> { Line.CreateBound(XYZ.Zero, new XYZ(5, 0, 0)) });
            var link = doc.AddElement(new RevitLinkInstance(linkDoc, Transform.CreateTranslation(new XYZ(0, 100, 0))));
            var linkReference = new Reference(linked).CreateLinkReference(link);
            int before = doc.Elements.Count();
            var options = new PickProcessorOptions { RollbackChangesAfterSelection = true };
            var processor = new PickProcessor(doc, options, SelectionMode.Add);
            var copies = new List<DirectShape>();
            processor.SelectionChanged += (s, e) => copies.AddRange(doc.Elements.OfType<DirectShape>());

            processor.Start(new[] { linkReference });

            var copy = Assert.Single(copies);
            Assert.Equal(new XYZ(0, 100, 0.001).ToString(), ((Line)copy.get_Geometry(new Options()).Single()).GetEndPoint(0).ToString());
            var result = Assert.Single(processor.GetSelectedElements());
            Assert.Equal(link.Id, result.ElementId);
            Assert.Equal(linked.Id, result.LinkedElementId);
            Assert.Equal(before, doc.Elements.Count());
        }

        [Fact]
        public void HighlightFillsWithTheSolidDraftingPatternNotTheFirstDraftingOne()
        {
            var (doc, view, wall) = NewDocument();
            doc.AddElement(new FillPatternElement(new FillPattern("Diagonal", FillPatternTarget.Drafting)));
            doc.AddElement(new FillPatternElement(new FillPattern("Solid model", FillPatternTarget.Model) { IsSolidFill = true }));
            var solid = doc.AddElement(new FillPatternElement(new FillPattern("Solid fill", FillPatternTarget.Drafting) { IsSolidFill = true }));
            var processor = new PickProcessor(doc, new PickProcessorOptions(), SelectionMode.Add);
            ElementId pattern = null;
            processor.SelectionChanged += (s, e) => pattern = view.GetElementOverrides(wall.Id).SurfaceForegroundPatternId;

            processor.Start(new[] { new Reference(wall) });

            Assert.Equal(solid.Id, pattern);
        }

        [Fact]
        public void WithSubTransactionsPickedCurvesAreDrawnThroughTheDirectContextServer()
        {
            var (doc, view, _) = NewDocument();
            var shape = doc.AddElement(new DirectShape { Category = new Category(BuiltInCategory.OST_GenericModel) });
            shape.SetShape(new List<GeometryObject> { Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)) });
            var processor = new PickProcessor(doc, new PickProcessorOptions { UseSubTransactions = true }, SelectionMode.Add);
            var draws = new List<DrawContext.DrawCall>();
            processor.SelectionChanged += (s, e) =>
            {
                var service = (MultiServerService)ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService);
                foreach (var server in service.GetActiveServerIds().Select(service.GetServer).OfType<IDirectContext3DServer>().Where(x => x.CanExecute(view)))
                {
                    int first = DrawContext.Draws.Count;
                    server.RenderScene(view, DisplayStyle.Shading);
                    draws.AddRange(DrawContext.Draws.Skip(first));
                }
            };

            processor.Start(new[] { new Reference(shape) });

            Assert.NotEmpty(draws);
            Assert.All(draws, d => Assert.Equal(PrimitiveType.TriangleList, d.PrimitiveType));
            Assert.Empty(((MultiServerService)ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService)).GetActiveServerIds());
        }

        [Fact]
        public void TabIterationPreviewsTheHoveredCurveThroughTheDirectContextServer()
        {
            var (doc, view, _) = NewDocument();
            var shape = doc.AddElement(new DirectShape { Category = new Category(BuiltInCategory.OST_GenericModel), Location = new LocationCurve(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0))) });
            shape.SetShape(new List<GeometryObject> { Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)) });
            PickHighlighter.StyleColors = HighlightHelper.GetHighlightSettings(doc);
            var highlighter = new PickHighlighter(doc, new PickProcessorOptions { UseSubTransactions = true, IteratingOverElementsByTab = true }) { CurrentElement = shape, PreviousElement = shape };
            var service = (MultiServerService)ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService);
            int first = DrawContext.Draws.Count;
            highlighter.Resume();
            using (var t = new Transaction(doc))
            {
                t.Start();
                highlighter.UpdateSelection();
                t.Commit();
            }
            foreach (var server in service.GetActiveServerIds().Select(service.GetServer).OfType<IDirectContext3DServer>())
                server.RenderScene(view, DisplayStyle.Shading);
            highlighter.Shutdown();

            Assert.NotEmpty(DrawContext.Draws.Skip(first));
        }
    }
}
