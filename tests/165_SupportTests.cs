using System.Reflection;
using System.Text.RegularExpressions;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Support;
using Support.View;
using Xunit;

namespace EnvLoader.Tests
{
    public class SupportTests
    {
        // The checks the feedback window makes before it sends anything.
        private static Regex Check(string name) =>
            (Regex)typeof(SupportWindow).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        [Fact]
        public void Command_StopsAtTheLicenceRefusal()
        {
            var uiapp = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(new Document()) };
            var message = string.Empty;

            Assert.Throws<System.UnauthorizedAccessException>(() =>
                new SymSupport().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
        }

        [Fact]
        public void Feedback_NeedsAnAddress_NoTagsInTopicOrBody_AndRussianEnglishOrUkrainian()
        {
            Assert.Matches(Check("CheckEmail"), "user.name@mail.example.com");
            Assert.DoesNotMatch(Check("CheckEmail"), "user@localhost");
            Assert.DoesNotMatch(Check("CheckEmail"), "user name@mail.example.com");

            Assert.Matches(Check("CheckDescription"), "The ribbon is empty #мат");
            Assert.Matches(Check("CheckMessage"), "first line\nsee #др here");
            Assert.DoesNotMatch(Check("CheckDescription"), "The ribbon is empty");

            Assert.Matches(Check("CheckLang"), "ru");
            Assert.Matches(Check("CheckLang"), "en");
            Assert.Matches(Check("CheckLang"), "uk-UA");
        }
    }
}
