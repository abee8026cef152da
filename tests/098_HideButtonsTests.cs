using HideButtons;
using Microsoft.Win32;
using Xunit;

namespace EnvLoader.Tests
{
    public class HideButtonsTests
    {
        [Fact]
        public void TheInstallersChoice_IsStoredUnderTheUsersKey_MakingMissingKeys()
        {
            CustomActions.save("Hide buttons");
            CustomActions.saveValueToReestr("FamilyName", "SOFTWARE\\EnvLoader tests\\a\\b", "button");

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Digital signature devices"))
                Assert.Equal("Hide buttons", key.GetValue("FamilyName"));
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\EnvLoader tests\\a\\b"))
                Assert.Equal("button", key.GetValue("FamilyName"));
            Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\EnvLoader tests");
        }
    }
}
