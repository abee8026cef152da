/*
 * Stores the user's template decision as a string value under nested RootKey, ProductKey and
 * SettingsKey subkeys in the current user's registry hive. Reading parses the stored text. It
 * falls back to the enum's zero value when a key is missing, the value is not a string, the text
 * is bad or an exception occurs. Writing creates the product and settings keys when needed and
 * silently ignores failures.
 */
using System.Globalization;
using Microsoft.Win32;

internal sealed class RegistryModeStore : IEnvironmentHolder
{
    private const string RootKeyName = "RootKey";
    private const string ProductKeyName = "ProductKey";
    private const string SettingsKeyName = "SettingsKey";
    private const string DecisionValueName = "TemplateDecision";

    private int ParseInt(string text)
    {
        if (text == null)
        {
            return 0;
        }

        int value;
        // Example: "2" gives 2, while "abc" or "" give 0; the caller casts the result to
        // TemplateDecision without a range check.
        if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return 0;
        }

        return value;
    }

    public TemplateDecision GetTemplateDecision()
    {
        try
        {
            var productKey = Registry.CurrentUser.OpenSubKey(RootKeyName)?.OpenSubKey(ProductKeyName);
            var settingsKey = productKey?.OpenSubKey(SettingsKeyName);
            var text = settingsKey?.GetValue(DecisionValueName) as string;
            return (TemplateDecision)ParseInt(text);
        }
        catch
        {
            return default(TemplateDecision);
        }
    }

    TemplateDecision IEnvironmentHolder.GetDecision() => GetTemplateDecision();

    void IEnvironmentHolder.SetDecision(TemplateDecision decision) => SetTemplateDecision(decision);

    public void SetTemplateDecision(TemplateDecision decision)
    {
        try
        {
            // The root key is never created here, so if it is absent nothing is written.
            var rootKey = Registry.CurrentUser.OpenSubKey(RootKeyName, true);
            var productKey = rootKey?.OpenSubKey(ProductKeyName, true);
            if (productKey == null)
            {
                productKey = rootKey?.CreateSubKey(ProductKeyName);
            }

            var settingsKey = productKey?.OpenSubKey(SettingsKeyName, true);
            if (settingsKey == null)
            {
                settingsKey = productKey?.CreateSubKey(SettingsKeyName);
            }

            // The value is written as a string because GetTemplateDecision reads it only as a
            // string.
            settingsKey?.SetValue(DecisionValueName, ((int)decision).ToString());
        }
        catch
        {
        }
    }
}
