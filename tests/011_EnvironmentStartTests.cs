using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Environment;
using Xunit;

namespace EnvLoader.Tests
{
    // The start as the host runs it under Mono: OnStartup subscribes to the document events and builds the loader's
    // tab and first panel; the first button's image address is a hidden string (its key text), which is no URI, so
    // startup ends there, shows the failure in a message box, and still reports Succeeded.
    public class EnvironmentStartTests
    {
        [Fact]
        public void OnStartup_BuildsTabAndFirstPanel_EndsAtTheFirstImage_AndItsFailureIsAnswered()
        {
            var uiApp = new UIControlledApplication();
            var answered = new List<Form>();
            Result result = Result.Failed;
            Updtr.Tests.UiThread.Run(() =>
            {
                // As the host: a dialog answers its default (a timer on this thread presses its default button).
                using (var timer = new Timer { Interval = 100 })
                {
                    timer.Tick += (sender, e) =>
                    {
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        {
                            answered.Add(form);
                            if (form.AcceptButton != null)
                                form.AcceptButton.PerformClick();
                            else
                                form.Close();
                        }
                    };
                    timer.Start();
                    result = new clEnvironment().OnStartup(uiApp);
                }
            });

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(1, uiApp.SubscriberCount("DocumentOpened"));
            string tab = MultiLan.ResourceConfigurator.Title;
            Assert.Contains(tab, uiApp.RibbonTabs);
            RibbonPanel panel = Assert.Single(uiApp.GetRibbonPanels(tab));
            Assert.Equal(StringDecoder.jb(1483210621), panel.Name);
            Assert.Empty(panel.GetItems());
            Assert.IsAssignableFrom<Form>(Assert.Single(answered));
            Assert.Empty(Application.OpenForms);
        }
    }
}
