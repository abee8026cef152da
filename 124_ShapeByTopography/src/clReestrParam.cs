/*
 * Reads and writes named settings in a subkey of HKEY_CURRENT_USER, filling Windows Forms text
 * boxes and check boxes or returning strings. Each method opens the subkey for writing and creates
 * it when missing, so the readers leave an empty subkey behind even when they only hand back a
 * default. The class keeps no state, and all its work is in static methods.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using TextBox = System.Windows.Forms.TextBox; // the host's Autodesk.Revit.UI has a TextBox too

namespace ShapeByTopography
{
    //https://help.autodesk.com/view/RVT/2013/ENU/?guid=GUID-285BFC44-714E-4119-9AA4-D81F6E537387
    public class clReestrParam
    {
        public clReestrParam() { }

        //Создать папку в реестре
        public static RegistryKey MakeReestrFolder(string sFolderPath)
        {
            RegistryKey rkey = Registry.CurrentUser;
            // IsNothing is true when OpenSubKey returns null, which is how a missing subkey shows
            // up.
            if (Microsoft.VisualBasic.Information.IsNothing(rkey.OpenSubKey(sFolderPath, true) ))
            {

                rkey.CreateSubKey(sFolderPath);//папки еще нет

            }

            // Opens the path again so both branches return the same writable handle, which stays
            // open for the caller.
            return rkey.OpenSubKey(sFolderPath, true);//регистр найден или создан
        }

        public static void GetValueToTextBox(string parName, TextBox tb, string sFolderPath, string defaultValue = "1")
        {
            //Если параметра parname нет, то присвоить значение по умолчанию 1
            RegistryKey rkey = Registry.CurrentUser;
            RegistryKey regFolder = rkey.OpenSubKey(sFolderPath, true);
            if (Microsoft.VisualBasic.Information.IsNothing(regFolder) )
            {
                // A missing subkey is created empty, so the default goes into the box and nothing
                // is stored yet.
                rkey.CreateSubKey(sFolderPath);//папки еще нет

                tb.Text = defaultValue;
            }
            else
            {
                if ((!Microsoft.VisualBasic.Information.IsNothing(regFolder.GetValue(parName))))
                {
                    //параметр найден, тогда прочитать
                    tb.Text = Microsoft.VisualBasic.CompilerServices.Conversions.ToString(regFolder.GetValue(parName));

                }
                else
                {
                    tb.Text = defaultValue;
                }
            }

        }

        public static void GetValueToCheckBox(string parName, CheckBox cb, string sFolderPath, bool defaultValue = false)
        {
            RegistryKey rkey = Registry.CurrentUser;
            RegistryKey regFolder = rkey.OpenSubKey(sFolderPath, true);
            if (Microsoft.VisualBasic.Information.IsNothing( regFolder) )
            {
                rkey.CreateSubKey(sFolderPath);//папки еще нет

                cb.Checked = defaultValue;
            }
            else
            {
                if (!Microsoft.VisualBasic.Information.IsNothing( regFolder.GetValue(parName ) ) )
                {
                    //параметр найден, тогда прочитать
                    if (Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectEqual(regFolder.GetValue(parName), 1, false) )
                    {
                        cb.Checked = true;
                    }
                    else
                    {
                        cb.Checked = false;
                    }

                }
                else
                {
                    cb.Checked = defaultValue;
                }
            }

        }

        //записать значение в реестр
        public static void saveValueToReestr(string parName, string sFolderPath, string Value)
        {
            RegistryKey rkey = Registry.CurrentUser;
            RegistryKey regFolder = rkey.OpenSubKey(sFolderPath, true);
            if (Microsoft.VisualBasic.Information.IsNothing(regFolder))
            {
                // Keeps the handle from CreateSubKey, so the write below goes into the new key
                // without a second open.
                regFolder = rkey.CreateSubKey(sFolderPath);//папки еще нет
            }

            //записать
            regFolder.SetValue(parName, Value);
        }

        /// <summary>
        /// взять значение в реестре
        /// </summary>
        public static string GetValue(string parName, string sFolderPath, string defaultValue )
        {
            // Value starts at the default, and both branches that find nothing assign it again.
            string Value = defaultValue;

            RegistryKey rkey = Registry.CurrentUser;
            RegistryKey regFolder = rkey.OpenSubKey(sFolderPath, true);
            if (Microsoft.VisualBasic.Information.IsNothing(regFolder))
            {
                rkey.CreateSubKey(sFolderPath);//папки еще нет
                Value = defaultValue;
            }
            else
            {
                //читать
                if ((!Microsoft.VisualBasic.Information.IsNothing(regFolder.GetValue(parName))))
                {
                    //параметр найден, тогда прочитать

                    Value = Microsoft.VisualBasic.CompilerServices.Conversions.ToString(regFolder.GetValue(parName));
                }
                else
                {
                    Value = defaultValue;
                }

            }


            // Returns the stored value as text, or defaultValue when the subkey or name is
            // missing, e.g. GetValue("X", path, "5") gives "5" on first run.
            return Value;
        }

    }
}
