using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Form = System.Windows.Forms.Form;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Environment;
using Storage;
using Xunit;

namespace EnvLoader.Tests
{
    public class EnvironmentTests
    {
        private static ExternalCommandData CommandData() =>
            new ExternalCommandData(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(new Document()) });

        [Theory]
        [InlineData(typeof(clAbout))]
        [InlineData(typeof(clConfigure))]
        [InlineData(typeof(clCheckForUpdates))]
        public void LoaderCommand_RunsToItsResult(Type commandType)
        {
            var command = (IExternalCommand)Activator.CreateInstance(commandType);
            string message = string.Empty;

            Assert.Equal(Result.Succeeded, command.Execute(CommandData(), ref message, new ElementSet()));
        }

        [Fact]
        public void HelpLinks_GoToTheButtonsTheyName_InSplitButtonsToo()
        {
            // The loader reads the links from a file one folder above itself, under hidden folder and file names.
            string folder = Path.Combine(Directory.GetParent(Path.GetDirectoryName(typeof(HelpLinksManager).Assembly.Location)).FullName, "#1483168783");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "#1483168384"), "{ \"btnAbout\": \"https://help.example/about\", \"btnChild\": \"https://help.example/child\" }");
            var app = new UIControlledApplication();
            app.CreateRibbonTab("Env");
            RibbonPanel panel = app.CreateRibbonPanel("Env", "Info");
            var about = (PushButton)panel.AddItem(new PushButtonData("btnAbout", "About", "EnvLoader.dll", "Environment.clAbout"));
            var other = (PushButton)panel.AddItem(new PushButtonData("btnOther", "Other", "EnvLoader.dll", "Environment.clConfigure"));
            var split = (SplitButton)panel.AddItem(new SplitButtonData("split", "Split"));
            PushButton child = split.AddPushButton(new PushButtonData("btnChild", "Child", "EnvLoader.dll", "Environment.clHelp"));
            try
            {
                HelpLinksManager.ApplyHelpLinksToTab(app, "Env");
            }
            finally
            {
                Directory.Delete(folder, true);
            }

            Assert.Equal("https://help.example/about", about.GetContextualHelp().HelpPath);
            Assert.Equal("https://help.example/child", child.GetContextualHelp().HelpPath);
            Assert.Null(other.GetContextualHelp());
        }

        [Fact]
        public void SplitButton_TakesTheHelpLinkOfTheItemChosen()
        {
            var app = new UIControlledApplication();
            app.CreateRibbonTab("Watched");
            RibbonPanel panel = app.CreateRibbonPanel("Watched", "Tools");
            var split = (SplitButton)panel.AddItem(new SplitButtonData("split", "Split"));
            // The host's ribbon items for them: their ids end in the names after the last '%'.
            var hostChild = new Autodesk.Windows.RibbonButton { Id = "CustomCtrl_%Watched%Tools%split%btnChild" };
            var hostSplit = new Autodesk.Windows.RibbonSplitButton { Id = "CustomCtrl_%Watched%Tools%split" };
            hostSplit.Items.Add(hostChild);
            Autodesk.Windows.ComponentManager.Ribbon.FindTab("Watched").Panels.Single().Source.Items.Add(hostSplit);
            object links = HelpLinksManager.helpLinks;
            HelpLinksManager.helpLinks = new Dictionary<string, string> { { "btnChild", "https://help.example/child" } };
            try
            {
                Assert.True(RibbonWatcher.Start("Watched", (Dictionary<string, string>)HelpLinksManager.helpLinks, new Dictionary<string, SplitButton> { { "split", split } }));
                hostSplit.Current = hostChild;
            }
            finally
            {
                HelpLinksManager.helpLinks = links;
            }

            Assert.Equal("https://help.example/child", split.GetContextualHelp().HelpPath);
        }

        [Fact]
        public void FloorToTopoPanel_MovesToTheOtherTab()
        {
            var app = new UIControlledApplication();
            app.CreateRibbonTab("Source");
            app.CreateRibbonTab("Target");
            app.CreateRibbonPanel("Source", "Coordinate");

            EnvFtt.clUIWork.MovePanel("Source", "Coordinate", "Target");

            Assert.Empty(Autodesk.Windows.ComponentManager.Ribbon.FindTab("Source").Panels);
            Assert.Equal("Coordinate", Autodesk.Windows.ComponentManager.Ribbon.FindTab("Target").Panels.Single().Source.Id);
        }

        [Fact]
        public void LoaderWindows_OpenAndClose()
        {
            Updtr.Tests.UiThread.Run(() =>
            {
                var forms = new List<Form>
                {
                    new frmMessage(), new frmRevitProcessesList(), new frmSettings(), new frmUpdateSettings(),
                    new frmSignInCheckEmail("user@example.com"), new frmSignInPassword("user@example.com"), new updtr.frmProgress()
                };
                forms.Add(new frmSignInEmail(forms[0]));
                // The registration windows: the licence service answers an empty state (nobody signed in).
                var uiapp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
                forms.AddRange(new Form[] { new frmRegistration2(license.License.GetState(), uiapp), new frmRegistrationLicense(uiapp), new frmRegistrationLicense2() });
                foreach (Form form in forms)
                {
                    form.Show();
                    System.Windows.Forms.Application.DoEvents();
                    Assert.True(form.Visible, form.GetType().Name);
                    form.Close();
                    Assert.True(form.IsDisposed, form.GetType().Name);
                }
            });
        }

        [Fact]
        public void ModelLineSettings_OkKeepsTheStoredSettings()
        {
            var document = new Document();
            document.AddElement(new TextNoteType { Name = "2.5mm" });
            document.AddElement(new TextNoteType { Name = "3.5mm" });
            var storage = new ClDataStorage(document);
            storage.WriteField(StringDecoder.jb(1483198554), System.Drawing.Color.Red.ToArgb().ToString());
            storage.WriteField(StringDecoder.jb(1483103911), "3.5mm");
            storage.WriteBoolField(StringDecoder.jb(1483103823), true);
            var data = new ExternalCommandData(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(document) });
            Result result = Result.Failed;
            int answered = 0;
            Updtr.Tests.UiThread.Run(() =>
            {
                // As the host: the settings dialog answers its default (OK), which writes back what it loaded.
                using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    timer.Tick += (sender, e) =>
                    {
                        foreach (frmModelLineSettings form in System.Windows.Forms.Application.OpenForms.OfType<frmModelLineSettings>().ToList())
                        {
                            answered++;
                            form.AcceptButton.PerformClick();
                        }
                    };
                    timer.Start();
                    string message = string.Empty;
                    result = new ComModelLine1().Execute(data, ref message, new ElementSet());
                }
            });

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(1, answered);
            storage = new ClDataStorage(document);
            Assert.Equal(System.Drawing.Color.Red.ToArgb().ToString(), storage.ReadField(StringDecoder.jb(1483198554), string.Empty));
            Assert.Equal("3.5mm", storage.ReadField(StringDecoder.jb(1483103911), string.Empty));
            Assert.True(storage.ReadBoolField(StringDecoder.jb(1483103823), false));
        }
    }
}
