using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TreeAreaOutline;
using TreeAreaOutline.Entities;
using TreeAreaOutline.Handlers.ApplicationHandlers;
using TreeAreaOutline.MainBL;
using TreeAreaOutline.PlantingRegionWPF;
using TreeAreaOutline.SelectionFilters;
using TreeAreaOutline.Settings;
using TreeAreaOutline.StorageUtils;
using Xunit;

namespace EnvLoader.Tests
{
    // 186 with 114: the planting region outline tool. Its command opens a WPF window (which does not run here) behind
    // the licence check; the window's buttons set a request that the request handler runs in the host's API context.
    // The translations come from the language file of an install (an empty one: every key is its own text).
    public class TreeAreaOutlineTests
    {
        public TreeAreaOutlineTests()
        {
            GlobalSettings.ResetAllSettings();
            Directory.CreateDirectory(Path.GetDirectoryName(GlobalSettings.MultiLangJsonFile));
            if (!File.Exists(GlobalSettings.MultiLangJsonFile))
                File.WriteAllText(GlobalSettings.MultiLangJsonFile, "{}");
        }

        // A site plan with a filled region type, and the transaction the plants are placed in.
        internal static (Document doc, ViewPlan view, FilledRegionType type, Transaction placing) Site()
        {
            var doc = new Document();
            var view = doc.AddElement(new ViewPlan { Name = "Site plan" });
            doc.ActiveView = view;
            var type = doc.AddElement(new FilledRegionType { Name = "Planting" });
            var placing = new Transaction(doc);
            placing.Start();
            return (doc, view, type, placing);
        }

        // A tree: a generic model whose crown is a circle.
        internal static DirectShape Tree(Document doc, double x, double radius)
        {
            var tree = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
            var center = new XYZ(x, 0, 0);
            tree.Location = new LocationPoint(center);
            tree.SetShape(new List<GeometryObject> { new GeometryInstance(new GeometryElement(new GeometryObject[] { Arc.Create(center, radius, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY) })) });
            return tree;
        }

        internal static ViewDataModel Picked(Document doc, ViewPlan view, FilledRegionType type, params Element[] elements)
        {
            var model = new ViewDataModel(doc)
            {
                PoolOfPickedElements = elements.Select(e => new PickedElement(e)).ToList(),
                SelectedViews = new List<ElementId> { view.Id },
                SelectedFilledRegionType = new EnvRevitType { Id = type.Id, Name = type.Name }
            };
            GlobalSettings.ViewDataModel = model;
            return model;
        }

        internal static List<XYZ> Outline(FilledRegion region) =>
            region.GetBoundaries().SelectMany(loop => loop).SelectMany(c => c.Tessellate()).ToList();

        [Fact]
        public void App_StartsWithKeysFree_AndCommandIsRefusedWithoutLicence()
        {
            var ui = new UIControlledApplication();
            GlobalSettings.DoNotShowAgain = true;
            Assert.Equal(Result.Succeeded, new App().OnStartup(ui));
            Assert.False(GlobalSettings.DoNotShowAgain);
            Assert.NotNull(GlobalSettings.KeyInterceptionByAutoHotkey);
            Assert.Equal(Result.Succeeded, new App().OnShutdown(ui));

            var (doc, _, _, _) = Site();
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            string message = null;
            Assert.Throws<UnauthorizedAccessException>(() => new Command().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
        }

        [Fact]
        public void Request_OutlinesTheCrossingCrownsAsOneRegion_KeepsItsPlants_AndPicksAgain()
        {
            var (doc, view, type, placing) = Site();
            var a = Tree(doc, 0, 5);
            var b = Tree(doc, 6, 5);
            var far = Tree(doc, 40, 2);
            placing.Commit();
            Picked(doc, view, type, a, b, far);
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };

            GlobalSettings.CurrentState = RequestId.WorkWithFilledRegions;
            ApplicationFacade.MakeRequestWithoutForm(GlobalSettings.CurrentState);
            ExternalEvent.ExecutePending(uiapp);
            ApplicationFacade.CloseHandlers(); // the next pick round it asked for

            var regions = doc.Elements.OfType<FilledRegion>().OrderBy(r => Outline(r).Min(p => p.X)).ToList();
            Assert.Equal(2, regions.Count);
            Assert.All(regions, r => Assert.Equal(view.Id, r.OwnerViewId));
            var pair = Outline(regions[0]);
            Assert.InRange(pair.Min(p => p.X), -5.1, -4.9);
            Assert.InRange(pair.Max(p => p.X), 10.9, 11.1);
            Assert.Equal(new[] { a.Id, b.Id }, FilledRegionStorage.GetPlantsFromFilledRegion(doc, regions[0]));
            Assert.Equal(new[] { far.Id }, FilledRegionStorage.GetPlantsFromFilledRegion(doc, regions[1]));
            Assert.True(FilledRegionStorage.GetWithHolesFlagFromFilledRegion(doc, regions[0]));
            Assert.Empty(GlobalSettings.ViewDataModel.PoolOfPickedElements);
            Assert.Equal(RequestId.PickElements, GlobalSettings.CurrentState);
        }

        [Fact]
        public void TreeFilter_RegionsNeedTheStorage_TreesGoAloneOrAsAllTreeAssemblies()
        {
            var (doc, view, type, _) = Site();
            GlobalSettings.Doc = doc;
            var loose = Tree(doc, 0, 1);
            var grouped = Tree(doc, 10, 1);
            var wall = doc.AddElement(new Wall { Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Walls) });
            var trees = AssemblyInstance.Create(doc, new List<ElementId> { grouped.Id }, new ElementId(BuiltInCategory.OST_GenericModel));
            var mixed = AssemblyInstance.Create(doc, new List<ElementId> { Tree(doc, 20, 1).Id, wall.Id }, new ElementId(BuiltInCategory.OST_GenericModel));
            var plain = FilledRegion.Create(doc, type.Id, view.Id, new List<CurveLoop> { TreeAreaOutline.GeomUtils.SplineUtils.CreateTempCurveLoop(doc, 1) });
            var outline = FilledRegion.Create(doc, type.Id, view.Id, new List<CurveLoop> { TreeAreaOutline.GeomUtils.SplineUtils.CreateTempCurveLoop(doc, 1) });
            FilledRegionStorage.StorageWithHolesFlag(doc, outline, false, true);

            var regions = new TreeSelectionFilter(RequestId.PickFillRegions);
            Assert.True(regions.AllowElement(outline));
            Assert.False(regions.AllowElement(plain));
            Assert.False(regions.AllowElement(loose));

            GlobalSettings.SelectOnTabMode = SelectOnTabMode.Assemblies;
            var plants = new TreeSelectionFilter(RequestId.PickElements);
            Assert.True(plants.AllowElement(loose));
            Assert.True(plants.AllowElement(trees));
            Assert.False(plants.AllowElement(grouped)); // taken through its assembly
            Assert.False(plants.AllowElement(mixed));
            Assert.False(plants.AllowElement(outline));
        }

        [Fact]
        public void Highlights_AClickTogglesATree_AnAssemblyTakesOverItsMembersWithABox()
        {
            var (doc, view, type, placing) = Site();
            var a = Tree(doc, 0, 3);
            var b = Tree(doc, 10, 3);
            var assembly = AssemblyInstance.Create(doc, new List<ElementId> { a.Id }, new ElementId(BuiltInCategory.OST_GenericModel));
            GlobalSettings.Doc = doc;
            GlobalSettings.Uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            var highlights = new HighlightManager(Picked(doc, view, type));
            var selection = ColorOptions.GetColorOptions().SelectionColor;

            highlights.ProcessHighlightingPoints(new List<PickedElement> { new PickedElement(a), new PickedElement(b) }, HighlightAction.Invert);
            Assert.Equal(2, highlights.GetNumberOfSelectedElements());
            Assert.True(view.GetElementOverrides(b.Id).ProjectionLineColor.IsValid);
            Assert.Equal(selection.Blue, view.GetElementOverrides(b.Id).ProjectionLineColor.Blue);
            highlights.ProcessHighlightingPoints(new List<PickedElement> { new PickedElement(b) }, HighlightAction.Invert);
            Assert.False(view.GetElementOverrides(b.Id).ProjectionLineColor.IsValid);

            highlights.ProcessHighlightingPoints(new List<PickedElement> { new PickedElement(assembly) }, HighlightAction.AddToHighlighted);
            var picked = Assert.Single(highlights.GetSelectedElements());
            Assert.Same(assembly, picked.Element);
            Assert.IsType<DirectShape>(doc.GetElement(picked.DirectShapeId));
            highlights.SetHighlightedElements(new List<PickedElement>());
            Assert.Null(doc.GetElement(picked.DirectShapeId));
            Assert.Equal(0, highlights.GetNumberOfSelectedElements());
        }
    }
}
