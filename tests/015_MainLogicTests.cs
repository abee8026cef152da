using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using MainLogic;
using PluginLib;
using PluginLib.Utils;
using Xunit;

namespace EnvLoader.Tests
{
    public class MainLogicTests
    {
        [Fact]
        public void ConfigurePlugin_TakesTheHostsVersion_AndStartsAnEmptyLog()
        {
            var app = new UIControlledApplication(new ControlledApplication { VersionName = "Autodesk Revit 2023" });
            Log.WriteLogs("left from before");

            Configure._ConfigurePlugin(app);

            Assert.Equal("Autodesk Revit 2023", Glob.Version);
            Assert.False(File.Exists(Path.Combine(Log.LogDirectory, "log.txt")));
        }
    }
}
