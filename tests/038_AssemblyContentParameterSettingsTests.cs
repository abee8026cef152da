using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssemblyContentParameterSettings;
using AssemblyContentParameterSettings.Common;
using AssemblyContentParameterSettings.Handlers;
using AssemblyContentParameterSettings.MainBL;
using AssemblyContentParameterSettings.ParametersBL;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;
using GlobalType = AssemblyContentParameterSettings.ParametersBL.GlobalType;

namespace EnvLoader.Tests
{
    // 038 with 196: the application, the settings kept on the project information (names, kinds and tag), the
    // request, and the annotation family mode, which follows the host's document events.
    // The translations come from the language file of an install (an empty one: every key is its own text).
    public class AssemblyContentParameterSettingsTests
    {
        public AssemblyContentParameterSettingsTests()
        {
            ApplicationSettings.ResetAllSettings();
            Directory.CreateDirectory(Path.GetDirectoryName(ApplicationSettings.MultiLangJsonFile));
            if (!File.Exists(ApplicationSettings.MultiLangJsonFile))
                File.WriteAllText(ApplicationSettings.MultiLangJsonFile, "{}");
        }

        internal static Document Project()
        {
            var doc = new Document();
            doc.AddElement(new Level { Name = "Level 1", Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Levels) });
            doc.AddElement(new WallType { Name = "Generic", Category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Walls) });
            return doc;
        }

        [Fact]
        public void App_ShutdownRemovesTheTagFamilyHandlersAndResetsTheSettings()
        {
            var host = new ControlledApplication();
            var ui = new UIControlledApplication(host);
            Assert.Equal(Result.Succeeded, new App().OnStartup(ui));
            host.FamilyLoadedIntoDocument += TagEditorBL.App_FamilyLoadedIntoDocument;
            ApplicationSettings.PathForFamily = "tag.rfa";

            Assert.Equal(Result.Succeeded, new App().OnShutdown(ui));

            Assert.Equal(0, host.SubscriberCount("FamilyLoadedIntoDocument"));
            Assert.Null(ApplicationSettings.PathForFamily);
            // The translation file lies two folders above the assembly, named after it.
            string twoUp = Directory.GetParent(Path.GetDirectoryName(typeof(App).Assembly.Location)).Parent.FullName;
            Assert.Equal(Path.Combine(twoUp, "MultiLanguage", "EnvLoader.json"), ApplicationSettings.MultiLangJsonFile);
        }

        [Fact]
        public void Settings_NamesKindsAndTagShareOneEntity_TypeParametersAreMarked()
        {
            var doc = Project();
            Assert.Null(StorageUtils.GetCurrentAsmblContSettings(doc, out _, out _, out string unset));
            Assert.Equal("False", unset);
            Main.UpdateAssemblyTagOption(doc, new FamilySymb { FamilyName = "Tag", FamilySymbol = "Standard" });

            var parameters = new List<FamlParameter>
            {
                new FamlParameter { Name = "Amount", GlobalType = GlobalType.General },
                new FamlParameter { Name = "Mark", GlobalType = GlobalType.Custom, IsIntanceParameterForFamily = false },
                new FamlParameter { Name = "Width", GlobalType = GlobalType.Custom, IsIntanceParameterForFamily = true },
            };
            Main.UpdateAssemblyParameterAttributes(doc, parameters, "-", "True");

            var names = StorageUtils.GetCurrentAsmblContSettings(doc, out string separator, out string kinds, out string applyToAll);
            Assert.Equal(new[] { "Amount", "Mark", "Width" }, names);
            Assert.Equal("General||Custom I||Custom", kinds);
            Assert.Equal("-", separator);
            Assert.Equal("True", applyToAll);
            Assert.True(StorageUtils.GetCurrentAsmblTag(doc, out string family, out string symbol));
            Assert.Equal(("Tag", "Standard"), (family, symbol));
        }

        [Fact]
        public void Request_RunsOnce_AndTheLatestWins()
        {
            var request = new Request();
            request.Make(RequestId.CreateFamily);
            request.Make(RequestId.Main);

            Assert.Equal(RequestId.Main, request.Take());
            Assert.Equal(RequestId.None, request.Take());
        }

        [Fact]
        public void FamilyRequest_SavesTheTagFamily_AnotherLoadWarns_ClosingTheProjectEndsIt()
        {
            string template = Path.Combine(Path.GetDirectoryName(typeof(App).Assembly.Location), HelperStrings.TemplateFileForFamily);
            if (!File.Exists(template))
                File.WriteAllText(template, "template");
            string familyPath = Path.Combine(Path.GetTempPath(), "AssemblyContentTag_" + Guid.NewGuid().ToString("N") + ".rfa");
            var app = new Application();
            var project = new Document(app) { PathName = Path.Combine(Path.GetTempPath(), "Project.rvt") };
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                // As the settings window's family button asks: the request handler runs the annotation family mode.
                ApplicationSettings.PathForFamily = familyPath;
                ApplicationFacade.MakeRequestWithoutForm(RequestId.CreateFamily);
                ExternalEvent.ExecutePending(new UIApplication(app) { ActiveUIDocument = new UIDocument(project) });
                ApplicationFacade.CloseHandlers();

                Assert.True(File.Exists(familyPath));
                Assert.Same(project, ApplicationSettings.LastDocument);
                Assert.Equal(familyPath, ApplicationSettings.LastFamilyDocument.PathName);
                // The loaded family's file name is matched with a hidden suffix (its key text), so a load warns and waits.
                app.RaiseFamilyLoadedIntoDocument(project, Path.GetFileNameWithoutExtension(familyPath), Path.GetTempPath());
                Assert.Contains("TaskDialog [Warning] FamilyCategoryType", output.ToString());
                Assert.Same(project, ApplicationSettings.LastDocument);

                app.RaiseDocumentClosing(project);
                Assert.Null(ApplicationSettings.LastDocument);
                Assert.Null(ApplicationSettings.LastFamilyDocument);
                output.GetStringBuilder().Clear();
                app.RaiseFamilyLoadedIntoDocument(project, "Other", Path.GetTempPath());
                Assert.Equal(string.Empty, output.ToString());
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(familyPath);
            }
        }
    }
}
