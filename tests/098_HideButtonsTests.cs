using System;
using HideButtons;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Xunit;

namespace EnvLoader.Tests
{
    public class HideButtonsTests
    {
        private static string Stored()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Digital signature devices"))
                return (string)key.GetValue("FamilyName");
        }

        [Fact]
        public void CustomAction_StoresHideButtons_WhenTheLoginButtonWasClicked_ElseButton()
        {
            // The installer's session, as the Windows Installer engine hands it to an immediate custom action.
            using (Session session = Session.FromHandle((IntPtr)1, false))
            {
                Assert.Equal(ActionResult.Success, CustomActions.CustomAction1(session));
                Assert.Equal("button", Stored());

                session["BtnLoginClick"] = "1";
                Assert.Equal(ActionResult.Success, CustomActions.CustomAction1(session));
                Assert.Equal("Hide buttons", Stored());
            }
        }

        [Fact]
        public void TheChoice_IsStoredUnderTheUsersKey_MakingMissingKeys()
        {
            CustomActions.saveValueToReestr("FamilyName", "SOFTWARE\\EnvLoader tests\\a\\b", "button");

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\EnvLoader tests\\a\\b"))
                Assert.Equal("button", key.GetValue("FamilyName"));
            Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\EnvLoader tests");
        }
    }
}
