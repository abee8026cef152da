using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using FamilyThumbnail;
using FamilyThumbnail.UI.ImageCreation.ViewModel.Enums;
using Autodesk.Revit.UI;
using FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels;
using PluginLib.Utils;
using Xunit;

namespace EnvLoader.Tests
{
    public class FamilyThumbnailTests
    {
        /// <summary>A project with a level, the view types the thumbnail views are made of, and a wall type.</summary>
        internal static (Document doc, WallType wallType) Project()
        {
            var doc = new Document { Title = "Thumbnails" };
            var transaction = new Transaction(doc);
            transaction.Start();
            Level.Create(doc, 0);
            foreach (var family in new[] { ViewFamily.FloorPlan, ViewFamily.Section, ViewFamily.ThreeDimensional })
                doc.AddElement(new ViewFamilyType { ViewFamily = family });
            var wallType = doc.AddElement(new WallType { Name = "Generic 200", FamilyName = "Basic Wall", Width = 0.65, Category = new Category(BuiltInCategory.OST_Walls) });
            transaction.Commit();
            return (doc, wallType);
        }

        [Fact]
        public void SetImages_RendersEachTypeIntoAnImageOfTheProject_AndRemovesItsSample()
        {
            var (doc, wallType) = Project();
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "thumbnails")).FullName;

            var message = FamilyThumbnailRun.SetImages(doc, new FamilyThumbnailOptions { Types = new List<ElementType> { wallType }, ViewDirection = ViewDirection.FrontLeft, ImagesFolderPath = folder });

            Assert.Equal(string.Empty, message);
            Assert.True(File.Exists(Path.Combine(folder, "Thumbnails", "Basic Wall_Generic 200_temp.png")));
            Assert.Contains(doc.Elements.OfType<ImageType>(), i => i.Name == $"FamilyThumbnail_{wallType.Id}");
            Assert.Empty(doc.Elements.OfType<Wall>());
        }

        [Fact]
        public void CreateParameters_BindsTheThumbnailParameterThatItsSharedParameterFileNames()
        {
            var (doc, wallType) = Project();
            FamilyThumbnail.UI.ImageCreation.ViewModel.ParameterControl.CreateParameters(doc);
            Assert.NotNull(wallType.get_Parameter(FamilyThumbnail.UI.ImageCreation.ViewModel.SharedFileReloader.ParGuid));
        }

        [Fact]
        public void SetImages_RefusesNoTypesAndAMissingFolder()
        {
            var (doc, wallType) = Project();

            Assert.Equal("FamilyThumbnailOptions is null or there's no element in it", FamilyThumbnailRun.SetImages(doc, new FamilyThumbnailOptions()));
            Assert.Equal("Invalid thumbnail saving folder", FamilyThumbnailRun.SetImages(doc, new FamilyThumbnailOptions { Types = new List<ElementType> { wallType }, ImagesFolderPath = Path.Combine(Path.GetTempPath(), "no such folder") }));
        }

        [Fact]
        public void WallSample_IsAsLongAsTheTypeIsThick_AtLeastATenthOfAFoot_AwayFromTheModel()
        {
            var (doc, wallType) = Project();
            var thin = doc.AddElement(new WallType { Name = "Foil", FamilyName = "Basic Wall", Width = 0.02 });
            RevitContext.InitializeFromUIApplication(new UIDocument(doc).Application);
            new Transaction(doc).Start();
            // Something stands at the first far point, so the samples go to the mirrored one.
            Wall.Create(doc, Line.CreateBound(new XYZ(990, 999, 0), new XYZ(1000, 999, 0)), doc.Elements.OfType<Level>().First().Id, false);

            var wall = (Wall)new ElementTypePlacer(doc).CreateElements(wallType, null).Single();
            var foil = (Wall)new ElementTypePlacer(doc).CreateElements(thin, null).Single();

            var curve = ((LocationCurve)wall.Location).Curve;
            Assert.Equal(0.65, curve.Length, 9);
            Assert.True(curve.Evaluate(0.5, true).IsAlmostEqualTo(new XYZ(-999, -999, 0)));
            Assert.Equal(0.1, ((LocationCurve)foil.Location).Curve.Length, 9);
            Assert.Same(thin, foil.WallType);
        }

        [Fact]
        public void DuctSample_IsDrawnWithADuctSystemType_NotThePipingOneBeforeIt()
        {
            var (doc, _) = Project();
            RevitContext.InitializeFromUIApplication(new UIDocument(doc).Application);
            new Transaction(doc).Start();
            doc.AddElement(new MEPSystemType { SystemClassification = MEPSystemClassification.DomesticColdWater });
            var supplyAir = doc.AddElement(new Autodesk.Revit.DB.Mechanical.MechanicalSystemType { SystemClassification = MEPSystemClassification.SupplyAir });
            var ductType = doc.AddElement(new Autodesk.Revit.DB.Mechanical.DuctType { Name = "Round", FamilyName = "Round Duct" });

            var duct = (Autodesk.Revit.DB.Mechanical.Duct)new ElementTypePlacer(doc).CreateElements(ductType, null).Single();

            Assert.Equal(supplyAir.Id, duct.SystemTypeId);
        }

        [Fact]
        public void FailureHandler_KeepsTheElementsThatAMereWarningNames()
        {
            var (doc, wallType) = Project();
            Wall wall;
            using (var transaction = new Transaction(doc, "wall"))
            {
                transaction.Start();
                wall = Wall.Create(doc, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(10, 0, 0)), wallType.Id, doc.Elements.OfType<Level>().First().Id, 10, 0, false, false);
                transaction.Commit();
            }
            var overlap = new FailureDefinitionId(System.Guid.NewGuid());
            FailureDefinition.CreateFailureDefinition(overlap, FailureSeverity.Warning, "warning");
            doc.Application.FailuresProcessing += FamilyThumbnail.FailureHandler.OnFailuresProcessing;
            try
            {
                using (var transaction = new Transaction(doc, "sample"))
                {
                    transaction.Start();
                    doc.PostFailure(new FailureMessage(overlap).SetFailingElement(wall.Id));
                    transaction.Commit();
                }
            }
            finally
            {
                doc.Application.FailuresProcessing -= FamilyThumbnail.FailureHandler.OnFailuresProcessing;
            }

            Assert.Same(wall, doc.GetElement(wall.Id));
        }

        [Fact]
        public void Catalog_GroupsTypesByFamily_OneListPerFamilyName()
        {
            var (doc, _) = Project();
            doc.AddElement(new WallType { Name = "Generic 300", FamilyName = "Basic Wall", Category = new Category(BuiltInCategory.OST_Walls) });
            doc.AddElement(new WallType { Name = "Storefront", FamilyName = "Curtain Wall", Category = new Category(BuiltInCategory.OST_Walls) });
            doc.AddElement(new FloorType { Name = "Slab", FamilyName = "Floor", Category = new Category(BuiltInCategory.OST_Floors) });

            var catalog = new FamilyTypeCatalog(doc);

            Assert.Equal(2, catalog.typesByFamily["Basic Wall"].Count);
            Assert.Equal(new[] { "Basic Wall", "Curtain Wall", "Floor" }, catalog.families.Select(f => f.Name).OrderBy(n => n));
            Assert.All(catalog.families, f => Assert.True(f.IsSystemFamily));
        }

        [Fact]
        public void TreeSettings_GoDownToTheCheckedTypes_AndSumUpAsByTypeWhenTheyDiffer()
        {
            var (doc, wallType) = Project();
            var other = doc.AddElement(new WallType { Name = "Generic 300", FamilyName = "Basic Wall" });
            var family = new FamilyModel(new FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels.Family { Name = "Basic Wall" }, new List<ElementType> { wallType, other }, _ => { }, null, null);
            var types = family.Children.Cast<FamilySymbolModel>().ToList();

            family.IsSelected = true;
            family.SelectedDetailLevel = ViewDetailLevelX.Coarse;
            Assert.All(types, t => Assert.Equal(ViewDetailLevelX.Coarse, t.SelectedDetailLevel));

            types[0].SelectedDetailLevel = ViewDetailLevelX.Fine;
            Assert.Equal(ViewDetailLevelX.ByType, family.SelectedDetailLevel);
            Assert.Equal(ViewDetailLevelX.Coarse, types[1].SelectedDetailLevel);

            types[1].IsSelected = false;
            Assert.Null(family.IsSelected);
        }

        [Fact]
        public void Translate_WithoutALanguageFile_ReadsTheToolsResources_AndAnUnknownKeyIsEmpty()
        {
            Assert.Equal("FamilyThumbnail", FamilyThumbnail.TranslationHelper.Translate("titleFamilyThumbnail"));
            Assert.Equal(string.Empty, FamilyThumbnail.TranslationHelper.Translate("Thumbnails for families"));
        }
    }
}
