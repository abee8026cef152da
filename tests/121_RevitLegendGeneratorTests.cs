using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitLegendGenerator.Commands;
using RevitLegendGenerator.Entities.ExtensibleStorage;
using RevitLegendGenerator.Entities.LegendComponents;
using RevitLegendGenerator.Entities.Options;
using RevitLegendGenerator.Entities.Query;
using RevitLegendGenerator.Entities.Tags;
using RevitLegendGenerator.Entities.Transactions;
using Xunit;

namespace EnvLoader.Tests
{
    // A legend view holding range legend components: each shows a symbol of the legend family (its name begins with the
    // generator's prefix) and is a 2 x 1 x 1 box, whose faces towards and away from the viewer (-Y, +Y) take the tags.
    internal static class StandInLegend
    {
        // The generator's resources hold no values in the first commit: each name stands for itself.
        public const string Prefix = "RevitLegendGenerator_SymbolNamePrefix";

        public static View View(Document doc)
        {
            var view = doc.AddElement(new View { ViewType = ViewType.Legend, Scale = 100 });
            doc.ActiveView = view;
            return view;
        }

        public static FamilySymbol Symbol(Document doc, string name)
        {
            var symbol = doc.AddElement(new FamilySymbol { Name = name });
            symbol.AddParameter(new Parameter(new InternalDefinition("isVerticalLayout"), StorageType.Integer));
            foreach (var size in new[] { "ThumbnailWidthName", "ThumbnailHeightName", "ColumnWidthName", "RowHeightName" })
                symbol.AddParameter(new Parameter(new InternalDefinition("RevitLegendGenerator_" + size), StorageType.Double));
            for (int i = 1; i <= 6; i++)
                symbol.AddParameter(new Parameter(new InternalDefinition("Material " + i), StorageType.ElementId));
            return symbol;
        }

        public static Element Component(View view, FamilySymbol symbol, XYZ at)
        {
            var component = view.Document.AddElement(new Element { Category = new Category(BuiltInCategory.OST_LegendComponents), OwnerViewId = view.Id, Location = new LocationPoint(at) });
            component.AddParameter(new Parameter(new InternalDefinition("Legend Component", BuiltInParameter.LEGEND_COMPONENT), StorageType.ElementId)).Set(symbol.Id);
            var corners = new[] { at, at + new XYZ(2, 0, 0), at + new XYZ(2, 1, 0), at + new XYZ(0, 1, 0) };
            var profile = CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(corners[i], corners[(i + 1) % 4])).ToList());
            component.Geometry.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { profile }, XYZ.BasisZ, 1));
            return component;
        }

        public static List<IndependentTag> Tags(Document doc, Element component) =>
            doc.Elements.OfType<IndependentTag>().Where(t => t.DependsOnId == component.Id).ToList();
    }

    public class RevitLegendGeneratorTests
    {
        private static double Mm(double mm) => UnitUtils.ConvertToInternalUnits(mm, UnitTypeId.Millimeters);

        private static ExternalCommandData CommandData(Document doc) =>
            new ExternalCommandData(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) });

        [Fact]
        public void UpdateLegendsCommand_BringsEveryRangeLegendToItsOptions_AndLeavesOtherLegendsAlone()
        {
            var doc = new Document();
            var view = StandInLegend.View(doc);
            var rangeSymbol = StandInLegend.Symbol(doc, StandInLegend.Prefix + "2");
            var otherSymbol = StandInLegend.Symbol(doc, "Door legend");
            var range = StandInLegend.Component(view, rangeSymbol, XYZ.Zero);
            var other = StandInLegend.Component(view, otherSymbol, new XYZ(10, 0, 0));
            var oldTag = doc.AddElement(new IndependentTag { DependsOnId = range.Id, OwnerViewId = view.Id });
            string message = string.Empty;

            Assert.Equal(Result.Succeeded, new UpdateLegendsCommand().Execute(CommandData(doc), ref message, new ElementSet()));

            // 2500 x 1200 mm thumbnails, 700 mm apart; tags to the right lay the thumbnails out horizontally.
            Assert.Equal(0, rangeSymbol.LookupParameter("isVerticalLayout").AsInteger());
            Assert.Equal(Mm(2500), rangeSymbol.LookupParameter("RevitLegendGenerator_ThumbnailWidthName").AsDouble(), 9);
            Assert.Equal(Mm(1200 + 700), rangeSymbol.LookupParameter("RevitLegendGenerator_RowHeightName").AsDouble(), 9);
            Assert.Equal(Mm(2500 + 700), rangeSymbol.LookupParameter("RevitLegendGenerator_ColumnWidthName").AsDouble(), 9);
            Assert.Equal(new long[] { 2694, 2693, 2695, 1983, 1982, 1981 },
                Enumerable.Range(1, 6).Select(i => rangeSymbol.LookupParameter("Material " + i).AsElementId().Value));
            Assert.False(oldTag.IsValidObject);
            // One material tag, of the command's tag type, with a leader, on each face towards or away from the viewer.
            var tags = StandInLegend.Tags(doc, range);
            Assert.Equal(2, tags.Count);
            Assert.All(tags, t => Assert.Equal(TagMode.TM_ADDBY_MATERIAL, t.TagMode));
            Assert.All(tags, t => Assert.Equal(2682, t.GetTypeId().Value));
            Assert.All(tags, t => Assert.True(t.HasLeader));
            Assert.Equal(0, otherSymbol.LookupParameter("RevitLegendGenerator_ThumbnailWidthName").AsDouble());
            Assert.Empty(StandInLegend.Tags(doc, other));
        }

        [Fact]
        public void CreateLegendCommand_EndsAtTheLegendFamilyTemplate_WhichThePartDoesNotCarry()
        {
            var doc = new Document();
            StandInLegend.View(doc);
            string message = string.Empty;

            // The template family and project are read from the program's embedded resources; the first commit holds none.
            Assert.Throws<NullReferenceException>(() => new CreateLegendCommand().Execute(CommandData(doc), ref message, new ElementSet()));
            Assert.Empty(doc.Elements.OfType<Family>());
        }

        [Fact]
        public void ComponentFactory_CopiesALegendComponentOfTheDocument_CentredInTheLegendView_WithTheNewSymbol()
        {
            var doc = new Document();
            var sourceView = StandInLegend.View(doc);
            var source = StandInLegend.Component(sourceView, StandInLegend.Symbol(doc, "Door legend"), new XYZ(4, 6, 0));
            var legendView = StandInLegend.View(doc);
            var newSymbol = StandInLegend.Symbol(doc, StandInLegend.Prefix);
            var factory = new RevitLegendComponentFactory(new RevitModelQueryFactory(), new RevitTransactionFactory(), null);

            var component = factory.Create(legendView, newSymbol.Id).CreateComponent();

            Assert.Equal(legendView.Id, component.OwnerViewId);
            Assert.Equal(newSymbol.Id, component.get_Parameter(BuiltInParameter.LEGEND_COMPONENT).AsElementId());
            // The source box runs from (4,6,0) to (6,7,1): its centre moves to the origin.
            Assert.True(new XYZ(-1, -0.5, -0.5).IsAlmostEqualTo(((LocationPoint)component.Location).Point));
            Assert.False(doc.IsModifiable);

            // With no legend component in the document, the component comes from the generator's template project.
            var emptyDoc = new Document();
            Assert.IsType<NewLegendComponent>(factory.Create(StandInLegend.View(emptyDoc), newSymbol.Id));
        }

        [Fact]
        public void ComponentsUpdater_WithoutATagType_OnlyRemovesTheOldTags()
        {
            var doc = new Document();
            var view = StandInLegend.View(doc);
            var range = StandInLegend.Component(view, StandInLegend.Symbol(doc, StandInLegend.Prefix), XYZ.Zero);
            doc.AddElement(new IndependentTag { DependsOnId = range.Id, OwnerViewId = view.Id });
            var options = new LegendCreationOptions(view, new ThumbnailOptions(1, 1, 1),
                new TagCreationOptions(ElementId.InvalidElementId, TagPosition.Top, 0.01, true), ElementId.InvalidElementId);
            var updater = new RevitLegendComponentsUpdater(new RevitModelQueryFactory(),
                new RevitLegendComponentMaterialTagsFactory(null, null, new RevitTransactionFactory()), new RevitTransactionFactory());

            updater.UpdateLegendComponent(range, options);

            Assert.Empty(StandInLegend.Tags(doc, range));
            Assert.Equal(1, ((FamilySymbol)doc.GetElement(range.get_Parameter(BuiltInParameter.LEGEND_COMPONENT).AsElementId()))
                .LookupParameter("isVerticalLayout").AsInteger());
        }

        [Fact]
        public void IdentityStorage_MarksALegendWithTheElementItShows()
        {
            var doc = new Document();
            var marked = doc.AddElement(new Element());
            var plain = doc.AddElement(new Element());
            var storage = new IdentityStorage();

            storage.Save(marked, new ElementId(42));

            Assert.Equal(42, storage.Get(marked).Value);
            Assert.True(storage.IsMarked(marked));
            Assert.Equal(ElementId.InvalidElementId, storage.Get(plain));
            Assert.False(storage.IsMarked(plain));
        }
    }
}
