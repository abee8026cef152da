using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace EnvLoader.Tests
{
    public class prjAccCntrlTests
    {
        // The device-seat command reads the licence state: the licence client refuses, so there is no free ("AC")
        // licence to confirm, limit or activate, and the command ends without asking.
        [Fact]
        public void WithNoLicenceTheCommandActivatesNothing()
        {
            var uiapp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(new Document()) };
            var message = string.Empty;

            Assert.Equal(Result.Succeeded, new prjAccCntrl.clAccCntrl().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.Equal(0, LicenseCheckCommand.checkCount);
        }
    }
}
