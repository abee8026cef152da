using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;


namespace Environment
{
    internal sealed class RegistryHelper
    {
        public static bool RegistryKeyExists(string keyPath)
        {
            bool exists = false;
            RegistryKey currentUser = MyServices2.CurrentComputer.Registry.CurrentUser;
            object[] arguments = new object[] { keyPath, false };
            // Late-bound call on the current-user hive. A null result means the subkey is absent,
            // so the method returns false.
            RegistryKey subKey = (RegistryKey)NewLateBinding.LateGet(currentUser, null, StringDecoder.jb(1483168828), arguments, null, null, null);
            if (Information.IsNothing(subKey))
            {
                return exists;
            }

            // The key was opened only to test that it exists, so it is closed at once and no
            // handle is kept.
            exists = true;
            subKey.Close();
            return exists;
        }

        /// <summary>
        /// Always returns true. It ends with the key existing, and it can be reopened for writing
        /// by the callers below.
        /// </summary>
        public static bool CreateRegistryKey(string keyPath)
        {
            RegistryKey currentUser = MyServices2.CurrentComputer.Registry.CurrentUser;
            object[] openArguments = new object[] { keyPath, true };
            bool[] openCopyBack = new bool[] { true, false };
            object openedKey = NewLateBinding.LateGet(currentUser, null, StringDecoder.jb(1483168828), openArguments, null, null, openCopyBack);
            // The late-bound call may write back to a by-reference argument. The copy-back flag
            // makes keyPath take that value, so later steps use the same path the call saw.
            if (openCopyBack[0])
            {
                keyPath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(openArguments[0]), typeof(string));
            }

            _ = (RegistryKey)openedKey;
            // The create call runs only when the key is missing, so an existing key and its values
            // are left alone.
            if (!RegistryKeyExists(keyPath))
            {
                object[] createArguments = new object[] { keyPath };
                bool[] createCopyBack = new bool[] { true };
                NewLateBinding.LateCall(currentUser, null, StringDecoder.jb(1483168813), createArguments, null, null, createCopyBack, true);
                if (createCopyBack[0])
                {
                    keyPath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(createArguments[0]), typeof(string));
                }
            }

            // The key is reopened writable after creation, then closed straight away, so no handle
            // is kept.
            object[] reopenArguments = new object[] { keyPath, true };
            bool[] reopenCopyBack = new bool[] { true, false };
            object createdKey = NewLateBinding.LateGet(currentUser, null, StringDecoder.jb(1483168828), reopenArguments, null, null, reopenCopyBack);
            if (reopenCopyBack[0])
            {
                keyPath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(reopenArguments[0]), typeof(string));
            }

            ((RegistryKey)createdKey).Close();
            return true;
        }

        /// <summary>
        /// Returns false when the key or the named value is absent. In that case value keeps
        /// whatever the caller passed in.
        /// </summary>
        public static bool TryReadRegistryValue(string keyPath, string valueName, ref string value)
        {
            RegistryKey currentUser = MyServices2.CurrentComputer.Registry.CurrentUser;
            object[] arguments = new object[] { keyPath, false };
            bool[] copyBack = new bool[] { true, false };
            RegistryKey subKey = (RegistryKey)NewLateBinding.LateGet(currentUser, null, StringDecoder.jb(1483168828), arguments, null, null, copyBack);
            if (copyBack[0])
            {
                keyPath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(arguments[0]), typeof(string));
            }

            // Existence is checked separately from the opened handle, so subKey is only read when
            // the key is known to be there.
            bool found = RegistryKeyExists(keyPath) && !Information.IsNothing(RuntimeHelpers.GetObjectValue(subKey.GetValue(valueName)));
            if (found && !Information.IsNothing(RuntimeHelpers.GetObjectValue(subKey.GetValue(valueName))))
            {
                value = Conversions.ToString(subKey.GetValue(valueName));
                found = true;
            }

            if (subKey != null)
            {
                subKey.Close();
            }

            return found;
        }

        /// <summary>
        /// Returns false both when the key is missing and when it holds no values. In the second
        /// case valueNames is still set, to an empty array.
        /// </summary>
        public static bool TryReadValueNames(string keyPath, ref string[] valueNames)
        {
            RegistryKey currentUser = MyServices2.CurrentComputer.Registry.CurrentUser;
            object[] arguments = new object[] { keyPath, false };
            bool[] copyBack = new bool[] { true, false };
            RegistryKey subKey = (RegistryKey)NewLateBinding.LateGet(currentUser, null, StringDecoder.jb(1483168828), arguments, null, null, copyBack);
            if (copyBack[0])
            {
                keyPath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(arguments[0]), typeof(string));
            }

            bool found = RegistryKeyExists(keyPath);
            if (found)
            {
                valueNames = subKey.GetValueNames();
                // A key that exists but has no values counts as not found.
                found = valueNames.Length > 0;
            }

            if (!Information.IsNothing(subKey))
            {
                subKey.Close();
            }

            return found;
        }

        /// <summary>
        /// Always returns true, whether or not a value was removed.
        /// </summary>
        public static bool DeleteRegistryValue(string keyPath, string valueName)
        {
            RegistryKey currentUser = MyServices2.CurrentComputer.Registry.CurrentUser;
            object[] arguments = new object[] { keyPath, true };
            bool[] copyBack = new bool[] { true, false };
            RegistryKey subKey = (RegistryKey)NewLateBinding.LateGet(currentUser, null, StringDecoder.jb(1483168828), arguments, null, null, copyBack);
            if (copyBack[0])
            {
                keyPath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(arguments[0]), typeof(string));
            }

            // The value is deleted only when it is present, so DeleteValue is never called for a
            // name the key does not hold.
            if (RegistryKeyExists(keyPath) && !Information.IsNothing(RuntimeHelpers.GetObjectValue(subKey.GetValue(valueName))))
            {
                subKey.DeleteValue(valueName);
            }

            if (subKey != null)
            {
                subKey.Close();
            }

            return true;
        }

        /// <summary>
        /// Creates the key first when it is missing, then stores the value as a string.
        /// </summary>
        public static bool WriteRegistryValue(string keyPath, string valueName, string value)
        {
            RegistryKey currentUser = MyServices2.CurrentComputer.Registry.CurrentUser;
            object[] arguments = new object[] { keyPath, true };
            bool[] copyBack = new bool[] { true, false };
            RegistryKey subKey = (RegistryKey)NewLateBinding.LateGet(currentUser, null, StringDecoder.jb(1483168828), arguments, null, null, copyBack);
            if (copyBack[0])
            {
                keyPath = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(arguments[0]), typeof(string));
            }

            bool written = RegistryKeyExists(keyPath);
            if (!written)
            {
                // If creation reports failure, the handle is closed and false is returned without
                // writing.
                written = CreateRegistryKey(keyPath);
                if (!written)
                {
                    if (subKey != null)
                    {
                        subKey.Close();
                    }

                    return written;
                }

                // The first open found no key, so subKey is null here. It must be reopened
                // writable before SetValue.
                subKey = (RegistryKey)NewLateBinding.LateGet(currentUser, null, StringDecoder.jb(1483168828), new object[] { keyPath, true }, null, null, null);
            }

            subKey.SetValue(valueName, value);
            subKey.Close();
            written = true;
            return written;
        }
    }
}
namespace Environment
{
    [StandardModule]
    internal sealed class WebAndYearHelper
    {
        /// <summary>
        /// The timeout is in milliseconds, as HttpWebRequest defines it. Any exception, including
        /// HTTP error statuses, which GetResponse throws, gives false.
        /// </summary>
        public static bool IsWebAddressReachable(int timeout, string url)
        {
            bool result;
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                // KeepAlive is off and the response is closed straight away, so the check holds no
                // pooled connection open.
                httpWebRequest.KeepAlive = false;
                httpWebRequest.Timeout = timeout;
                ((HttpWebResponse)httpWebRequest.GetResponse()).Close();
                result = 0 == 0;
            }
            catch (Exception projectError)
            {
                ProjectData.SetProjectError(projectError);
                result = 0 != 0;
                ProjectData.ClearProjectError();
            }

            return result;
        }

        /// <summary>
        /// Years above 2024 are replaced by a fixed string, and anything up to 2024 comes back
        /// unchanged. The second argument is never read. Text that is not numeric makes
        /// Convert.ToInt32 throw.
        /// </summary>
        public static string ClampYearToLimit(string year, string unused)
        {
            string result;
            if (Convert.ToInt32(year) > 2024)
            {
                result = StringDecoder.jb(1483168860);
            }
            else
            {
                result = year;
            }

            return result;
        }
    }
}
namespace Environment
{
    using Autodesk.Windows;

    /// <summary>
    /// Helpers that work on the AdWindows ribbon directly, below the Revit API panel layer.
    /// </summary>
    internal sealed class RibbonPanelHelper2
    {
        /// <summary>
        /// Returns the first panel on the tab whose source Id matches exactly, or null when none
        /// does. A tab that cannot be found makes FindTab return null, and reading Panels then
        /// throws.
        /// </summary>
        public static RibbonPanel FindPanelById(string panelId, string tabId)
        {
            PanelIdFilter filter = new PanelIdFilter();
            filter.TargetPanelId = panelId;
            RibbonPanel result;
            IEnumerable<RibbonPanel> source = Enumerable.Where(ComponentManager.Ribbon.FindTab(tabId).Panels, new Func<RibbonPanel, bool>(filter.MatchesPanelId));
            if (Enumerable.Any(source))
            {
                result = Enumerable.First(source);
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Exact, case-sensitive match on item Id. Any exception while walking the items is
        /// swallowed and gives null.
        /// </summary>
        public static RibbonItem FindItemById(RibbonPanel panel, string itemId)
        {
            try
            {
                if (panel != null)
                {
                    using (IEnumerator<RibbonItem> enumerator = panel.Source.Items.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            RibbonItem current = enumerator.Current;
                            if (Operators.CompareString(current.Id, itemId, TextCompare: false) == 0)
                            {
                                return current;
                            }
                        }
                    }
                }
            }
            catch (Exception projectError)
            {
                ProjectData.SetProjectError(projectError);
                ProjectData.ClearProjectError();
            }

            return null;
        }

        /// <summary>
        /// The panel is added to the target tab before it is removed from the source. This way it
        /// is attached to the ribbon at every step.
        /// </summary>
        public static void MovePanelToTab(string sourceTabId, string panelId, string targetTabId)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            RibbonPanel panel = FindPanelById(panelId, sourceTabId);
            RibbonTab targetTab = ribbon.FindTab(targetTabId);
            RibbonTab sourceTab = ribbon.FindTab(sourceTabId);
            targetTab.Panels.Add(panel);
            sourceTab.Panels.Remove(panel);
        }

        internal sealed class PanelIdFilter
        {
            public string TargetPanelId;

            internal bool MatchesPanelId(RibbonPanel pan)
            {
                // A binary compare, so "Panel" and "panel" do not match.
                return Operators.CompareString(pan.Source.Id, TargetPanelId, TextCompare: false) == 0;
            }
        }
    }
}
namespace Environment
{
    using System.Windows.Forms;
    using Color = System.Drawing.Color;

    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    internal sealed class ColorPickerCommand : IExternalCommand
    {
        /// <summary>
        /// Shows a color dialog preset to the last saved color and saves the new choice only when
        /// the user confirms. It returns Succeeded even on cancel.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string errorMessage, ElementSet elements)
        {
            ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            // Both keys are ensured first, so the load and write below find their key present.
            RegistryStore.OpenOrCreateKey(StringDecoder.jb(1483169222));
            RegistryStore.OpenOrCreateKey(StringDecoder.jb(1483198644));
            System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox();
            // The TextBox holds the stored text. With no stored value it falls back to black as an
            // ARGB integer string. Color.Black.ToArgb() is 0xFF000000, stored as "-16777216"
            // because the int is signed.
            RegistryStore.LoadTextSetting(StringDecoder.jb(1483198554), textBox, StringDecoder.jb(1483198644), Color.Black.ToArgb().ToString());
            // Stored text that is not an integer makes Convert.ToInt32 throw here.
            colorDialog.Color = Color.FromArgb(Convert.ToInt32(textBox.Text));
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                new RegistryStore();
                Color color = colorDialog.Color;
                // Saved as a signed ARGB integer so the next run can rebuild the color with
                // FromArgb.
                RegistryStore.WriteValue(StringDecoder.jb(1483198554), StringDecoder.jb(1483198644), color.ToArgb().ToString());
            }

            return Result.Succeeded;
        }
    }
}
namespace Environment
{
    /// <summary>
    /// Process-wide state shared by the update and command code. Every field is static, so it lasts
    /// for the whole Revit session.
    /// </summary>
    [StandardModule]
    internal sealed class SharedState
    {
        public static UpdateChecker2 statusReporter;

        public static bool isUpdateChecked = 0 != 0;

        public static string updateUrl = StringDecoder.jb(1483168745);

        public static bool isUpdateRequired = 0 != 0;

        public static bool showMessages = 0 == 0;

        public static bool isEnabled = 0 == 0;

        public static bool isDebugMode = 0 != 0;

        /// <summary>
        /// Shared mutable list. Anything that replaces or changes it affects every reader.
        /// </summary>
        public static ICollection<ElementId> SelectedElementIds = new List<ElementId>();

        /// <summary>
        /// True only for a 200 response. Error statuses make GetResponse throw a WebException and
        /// give false. Other exception types are not caught.
        /// </summary>
        public static bool IsUrlOk(string strUrl)
        {
            bool result;
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(strUrl);
                httpWebRequest.Method = StringDecoder.jb(1483168605);
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    result = httpWebResponse.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (WebException projectError)
            {
                ProjectData.SetProjectError(projectError);
                result = false;
                ProjectData.ClearProjectError();
            }

            return result;
        }

        /// <summary>
        /// Uses the first character of the currency decimal separator, which is assumed to be
        /// non-empty.
        /// </summary>
        public static void ToCultureDecimalSeparator(System.Windows.Forms.TextBox tb)
        {
            char c = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
            tb.Text = tb.Text.Replace(StringDecoder.jb(1483168584), Conversions.ToString(c)).Replace(StringDecoder.jb(1483168576), Conversions.ToString(c));
        }

        /// <summary>
        /// The dialog is modal, so this returns only after the form closes. It always returns true.
        /// </summary>
        public static bool ShowDownloadProgress()
        {
            UpdateChecker2.ScrapeVersionFromPage(StringDecoder.jb(1483169104));
            frmProgressDownLoad frmProgressDownLoad = new frmProgressDownLoad(string.Empty);
            frmProgressDownLoad.ShowDialog();
            System.Windows.Forms.Application.DoEvents();
            return 0 == 0;
        }

        /// <summary>
        /// CloseMainWindow only asks each process to close. A process without a main window, or one
        /// that refuses, keeps running.
        /// </summary>
        public static void CloseNamedProcesses()
        {
            Process[] processesByName = Process.GetProcessesByName(StringDecoder.jb(1483169188));
            int num = processesByName.Length - 1;
            for (int i = 0; i <= num; i++)
            {
                processesByName[i].CloseMainWindow();
            }
        }

        public static bool IsVersionGreater(string FileVersion, string OpenVersion)
        {
            List<string> fileParts = Enumerable.ToList(FileVersion.Split('.'));
            List<string> openParts = Enumerable.ToList(OpenVersion.Split('.'));
            while (fileParts.Count < 3)
            {
                fileParts.Add(StringDecoder.jb(1483169257));
            }

            while (openParts.Count < 3)
            {
                openParts.Add(StringDecoder.jb(1483169257));
            }

            int fileNumber = Conversions.ToInteger(fileParts[0]);
            int openNumber = Conversions.ToInteger(openParts[0]);
            // Each part decides the result as soon as it differs. Later parts are read only on a
            // tie.
            if (fileNumber > openNumber)
            {
                return true;
            }

            if (fileNumber < openNumber)
            {
                return false;
            }

            fileNumber = Conversions.ToInteger(fileParts[1]);
            openNumber = Conversions.ToInteger(openParts[1]);
            if (fileNumber > openNumber)
            {
                return true;
            }

            if (fileNumber < openNumber)
            {
                return false;
            }

            fileNumber = Conversions.ToInteger(fileParts[2]);
            openNumber = Conversions.ToInteger(openParts[2]);
            return fileNumber > openNumber;
        }

        /// <summary>
        /// The culture separator is replaced first, then any comma becomes '.', so text typed with
        /// either separator ends up dot-based.
        /// </summary>
        public static void ToDotDecimalSeparator(ref System.Windows.Forms.TextBox tb)
        {
            char currencyDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
            tb.Text = tb.Text.Replace(Conversions.ToString(currencyDecimalSeparator), StringDecoder.jb(1483168576)).Replace(',', '.');
        }
    }
}
