// ReSharper disable IntroduceOptionalParameters.Local

using System.Globalization;
using Microsoft.Win32;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
///     选择记录管理
/// </summary>
internal sealed class RegistrySettingsStore : IStateHolder
{
    private int ConvertToInt32(string? Value)
    {
        // A missing, non-string or unparsable value reads as 0, which is then cast to
        // PromptChoice.
        return Value != null && int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int RetValue)
                   ? RetValue
                   : 0;
    }

    /// <summary>
    ///     已保存的选择取得
    /// </summary>
    public PromptChoice ReadStoredMode()
    {
        try
        {
            RegistryKey? key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE")?.OpenSubKey("SylaVex");
            object? obj = key?.OpenSubKey("plantingAreaScheduleMultifamily")?.GetValue("runcount");
            string? strValue = obj as string;

            return ( PromptChoice ) ConvertToInt32(strValue);
        }
        catch
        {
            // If reading the registry throws, the stored choice falls back to PromptChoice.Undefined.
            return PromptChoice.Undefined;
        }
    }

    /// <summary>
    ///     选择设定
    /// </summary>
    /// <param name="Value"></param>
    public void WriteStoredMode(PromptChoice Value)
    {
        try
        {
            // The key is opened for writing. If it cannot be opened, the dereference throws and
            // the catch silently drops the write.
            RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE", true)!;
            RegistryKey? key2 = key.OpenSubKey("SylaVex", true);
            if ( key2 == null )
            {
                key2 = key.CreateSubKey("SylaVex");
            }

            RegistryKey? key3 = key2.OpenSubKey("plantingAreaScheduleMultifamily", true);
            if ( key3 == null )
            {
                key3 = key2.CreateSubKey("plantingAreaScheduleMultifamily")!;
            }

            // The choice is stored as a decimal string, which matches the string parse in
            // ReadStoredMode.
            key3.SetValue("runcount", ( ( int ) Value ).ToString());
        }
        catch
        {
        }
    }
}
