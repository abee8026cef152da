using System.IO;
using Xunit;

namespace EnvLoader.Tests
{
    using Localizer = AlignmentCreator.Localizer; // other parts hold global classes of the same name

    // The alignment creator's commands and application wait for 101's JSON alignment classes; these are the rules of
    // the localizer that its application starts with.
    public class AlignmentCreatorTests
    {
        [Fact]
        public void LoadTranslator_FindsTheLanguageFolderBesideTheParentOfTheEnvironmentPath()
        {
            string root = Path.Combine(Path.GetTempPath(), "alc-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "MultiLan"));
            File.WriteAllText(Path.Combine(root, "MultiLan", "MultyLanguageData.ini"), "\"AlgReg_Failure_Text1\": \"Cross sections overlap\"");
            string before = System.Environment.GetEnvironmentVariable("LANGUAGE_DATA_PATH");
            try
            {
                System.Environment.SetEnvironmentVariable("LANGUAGE_DATA_PATH", Path.Combine(root, "Data"));
                Localizer.Translator = null;
                Localizer.LoadTranslator();

                Assert.Equal("Cross sections overlap", Localizer.GetLocalizedText("AlgReg_Failure_Text1"));
                Assert.Equal("AlgMode_Error_Header", Localizer.GetLocalizedText("AlgMode_Error_Header"));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("LANGUAGE_DATA_PATH", before);
                Localizer.Translator = null;
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void GetLocalizedText_WithoutTranslatorOrResource_IsEmptyNotNull()
        {
            Localizer.Translator = null;

            Assert.Equal(string.Empty, Localizer.GetLocalizedText("#102794361"));
        }
    }
}
