using System;
using System.Collections.Generic;
using System.Linq;
using AlignToSurface.Entities.Filters;
using AlignToSurface.Entities.HostElementsCollectorNS;
using AlignToSurface.Entities.SelectedElement;
using AlignToSurface.IoC;
using AlignToSurface.Tools;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI;
using Xunit;

namespace EnvLoader.Tests
{
    public class AlignToSurface109Tests
    {
        private static Floor FloorAt(Document doc, double x)
        {
            var p = new[] { new XYZ(x, 0, 0), new XYZ(x + 10, 0, 0), new XYZ(x + 10, 10, 0), new XYZ(x, 10, 0) };
            using (var t = new Transaction(doc, "floor"))
            {
                t.Start();
                var floor = Floor.Create(doc, new List<CurveLoop> { CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList()) },
                    ElementId.InvalidElementId, ElementId.InvalidElementId);
                t.Commit();
                return floor;
            }
        }

        // The hosts that a view shows, in the model and in its links (as references through the link), each once; other
        // elements and hidden hosts are not among them; a plan and a 3D view are walked alike.
        [Fact]
        public void HostCollector_GivesTheHostsAViewShows_LinkedOnesThroughTheirLink()
        {
            IoCContainer.MainResolve<IFilterFactory>().Init();
            var doc = new Document();
            var floor = FloorAt(doc, 0);
            var hidden = FloorAt(doc, 20);
            doc.AddElement(new FamilyInstance { Location = new LocationPoint(XYZ.Zero) });
            var linkDoc = new Document();
            var linked = FloorAt(linkDoc, 40);
            var link = doc.AddElement(new RevitLinkInstance(linkDoc, Transform.Identity));
            var collector = IoCContainer.MainResolve<IHostElementsCollector>();

            foreach (var view in new View[] { doc.AddElement(new ViewPlan()), doc.AddElement(new View3D()) })
            {
                view.HideElements(new List<ElementId> { hidden.Id });
                var references = collector.GetHostReferences(view);

                Assert.Equal(2, references.Count);
                Assert.Contains(references, r => r.ElementId == floor.Id && r.LinkedElementId == ElementId.InvalidElementId);
                Assert.Contains(references, r => r.ElementId == link.Id && r.LinkedElementId == linked.Id);
            }
        }

        // A pick in a link is highlighted by a copy in the model, a topography surface by a copy over it, any other host in place.
        [Fact]
        public void SelectedElemFactory_MakesThePickOfTheKindItsReferenceNames()
        {
            var doc = new Document();
            var linkDoc = new Document();
            var link = doc.AddElement(new RevitLinkInstance(linkDoc, Transform.Identity));
            var factory = new SelectedElemFactory();

            Assert.IsType<LinkedElementHighlighter>(factory.Create(doc, new Reference(FloorAt(linkDoc, 0)).CreateLinkReference(link)));
            Assert.IsType<SelectedElementHighlighter2>(factory.Create(doc, new Reference(TopographySurface.Create(doc, new List<XYZ> { XYZ.Zero }))));
            Assert.IsType<SelectedElementHighlighter>(factory.Create(doc, new Reference(FloorAt(doc, 0))));
        }

        // The highlight overrides the views' graphics when a view shows standard styles, paints faces when one is realistic,
        // both when both are open; with no settings file the colour is the tool's blue, half transparent.
        [Fact]
        public void HighliteOptions_FollowTheDisplayStylesOfTheOpenViews()
        {
            HighliteOptions OptionsFor(params DisplayStyle[] styles)
            {
                var doc = new Document();
                var uidoc = new UIDocument(doc);
                foreach (var style in styles)
                    uidoc.GetOpenUIViews().Add(new UIView(doc.AddElement(new ViewPlan { DisplayStyle = style }).Id));
                return new HighliteOptions(uidoc);
            }

            Assert.Equal(HighliteMode.StandardOnly, OptionsFor(DisplayStyle.Shading, DisplayStyle.HLR).HighlightMode);
            Assert.Equal(HighliteMode.RealisticOnly, OptionsFor(DisplayStyle.Realistic).HighlightMode);
            Assert.Equal(HighliteMode.StandardAndRealistic, OptionsFor(DisplayStyle.Wireframe, DisplayStyle.RealisticWithEdges).HighlightMode);
            var options = OptionsFor();
            Assert.Equal(HighliteMode.RealisticOnly, options.HighlightMode);
            Assert.Equal(new[] { 0, 59, 186 }, new[] { (int)options.Color.Red, options.Color.Green, options.Color.Blue });
            Assert.True(options.IsSemiTransparent);
        }

        // A template colour with no bitmap still colours the material.
        [Fact]
        public void SetAppearanceColor_ColoursTheMaterial_WhenTheTemplateHasNoBitmap()
        {
            var doc = new Document();
            doc.Application.Assets.Add(new Asset("Paint, Enamel, Glossy", new AssetPropertyDoubleArray4d(Generic.GenericDiffuse)));
            var material = doc.AddElement(new Material());

            ColorManager.SetAppearanceColor(material, new Color(0, 59, 186));

            var asset = ((AppearanceAssetElement)doc.GetElement(material.AppearanceAssetId)).GetRenderingAsset();
            Assert.Equal(186, ((AssetPropertyDoubleArray4d)asset.FindByName(Generic.GenericDiffuse)).GetValueAsColor().Blue);
        }

        // A mesh becomes one thin solid per triangle; a triangle whose corners meet within a millimetre gives none.
        [Fact]
        public void ExtrudeMesh_GivesASolidPerTriangleAndSkipsFoldedOnes()
        {
            var mesh = new Mesh(new List<XYZ> { new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(0, 1, 0), new XYZ(0.001, 0, 0) },
                new List<int[]> { new[] { 0, 1, 2 }, new[] { 0, 3, 2 } });

            var solid = Assert.Single(GeomUtils.ExtrudeMesh(mesh));

            Assert.Equal(0.05, solid.Volume, 6);
        }
    }
}
