using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssemblyContentParameterSettings.Common;
using AssemblyContentParameterSettings.Handlers;
using AssemblyContentParameterSettings.MainBL;
using Autodesk.Revit.DB;
using Xunit;

namespace EnvLoader.Tests
{
    // 196's Main and ParameterUtils: the content parameter is bound to assemblies, and only the tag families that
    // hold it are offered. The translations come from an (empty) language file of an install.
    public class AssemblyContentParameterSettings196Tests
    {
        public AssemblyContentParameterSettings196Tests()
        {
            ApplicationSettings.ResetAllSettings();
            Directory.CreateDirectory(Path.GetDirectoryName(ApplicationSettings.MultiLangJsonFile));
            if (!File.Exists(ApplicationSettings.MultiLangJsonFile))
                File.WriteAllText(ApplicationSettings.MultiLangJsonFile, "{}");
        }

        private static Document Project() => AssemblyContentParameterSettingsTests.Project();

        [Fact]
        public void ContentParameter_IsBoundToAssemblies_TheProbeLeavesNothing_AndItCanBeDeleted()
        {
            var doc = Project();
            Assert.False(ParameterUtils.CheckIfParameterExist(doc));

            ParameterUtils.CreateReadOnlyParameter(doc);

            Assert.True(ParameterUtils.CheckIfParameterExist(doc));
            Assert.Empty(doc.Elements.OfType<Wall>());
            Assert.Empty(doc.Elements.OfType<AssemblyInstance>());
            var wall = doc.AddElement(new Wall());
            var t = new Transaction(doc);
            t.Start();
            var assembly = AssemblyInstance.Create(doc, new List<ElementId> { wall.Id }, new ElementId(BuiltInCategory.OST_Walls));
            t.Commit();
            Assert.False(assembly.get_Parameter(ParameterUtils.GetAsmblContParameterGUID()).HasValue);

            ParameterUtils.DeleteExistingParameterIfExistsButWithoutBinding(doc);
            Assert.DoesNotContain(doc.Elements.OfType<SharedParameterElement>(), s => s.GuidValue == ParameterUtils.GetAsmblContParameterGUID());
        }

        // A tag family type whose family document holds the content parameter or not.
        private static FamilySymbol Tag(Document doc, string family, string type, bool withParameter)
        {
            var tagFamily = doc.AddElement(new Family { Name = family });
            if (withParameter)
                doc.EditFamily(tagFamily).AddElement(new SharedParameterElement(new ExternalDefinition(
                    new ExternalDefinitionCreationOptions("Assembly Content", SpecTypeId.String.MultilineText) { GUID = ParameterUtils.GetAsmblContParameterGUID() })));
            return doc.AddElement(new FamilySymbol { Name = type, Family = tagFamily, FamilyName = family, Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_AssemblyTags) });
        }

        [Fact]
        public void Tags_OnlyThoseWhoseFamilyHoldsTheContentParameter_TheStoredOneIsFound()
        {
            var doc = Project();
            Tag(doc, "Plain tag", "A", withParameter: false);
            var content = Tag(doc, "Content tag", "Standard", withParameter: true);
            Assert.False(ParameterUtils.CheckIfAssemblyTagExist(doc, out _));

            var tags = Main.GetAllAssemblyTags(doc);

            var tag = Assert.Single(tags);
            Assert.Equal("Content tag->Standard", tag.Name);
            Main.UpdateAssemblyTagOption(doc, tag);
            Assert.True(ParameterUtils.CheckIfAssemblyTagExist(doc, out ElementId id));
            Assert.Equal(content.Id, id);
        }
    }
}
