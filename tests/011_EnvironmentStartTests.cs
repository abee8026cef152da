using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Environment;
using Xunit;

namespace EnvLoader.Tests
{
    // The start as the host runs it: OnStartup builds the loader's ribbon and starts the companion
    // applications; OnShutdown undoes what startup registered.
    public class EnvironmentStartTests
    {
        [Fact]
        public void OnStartup_BuildsTheRibbonAndStartsTheCompanions_OnShutdownUndoesThem()
        {
            var uiApp = new UIControlledApplication();
            var loader = new clEnvironment();

            Assert.Equal(Result.Succeeded, loader.OnStartup(uiApp));
            string tab = MultiLan.ResourceConfigurator.Title;
            Assert.Contains(tab, uiApp.RibbonTabs);
            var panels = uiApp.GetRibbonPanels(tab);
            Assert.Contains(panels, p => p.Name == StringDecoder.jb(1483210621));
            Assert.True(panels.Sum(p => p.GetItems().Count) > 10);
            Assert.Equal(1, uiApp.SubscriberCount("DocumentOpened"));
            // The wall cast creator's updater is the companions' registration that the stand-in shows.
            Assert.NotEmpty(UpdaterRegistry.GetRegisteredUpdaters());

            loader.OnShutdown(uiApp);
            Assert.Equal(0, uiApp.SubscriberCount("DocumentOpened"));
            Assert.Equal(0, uiApp.SubscriberCount("DocumentCreated"));
        }
    }
}
