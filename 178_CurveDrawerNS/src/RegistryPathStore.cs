/*
 * Persists a last-used path and a yes/no flag under one per-user registry key,
 * CurveDrawer\lastSolibri beneath an existing parent key in HKEY_CURRENT_USER\SOFTWARE. Both
 * setters walk the same key chain, creating missing child keys but never the parent. The getters
 * read the chain without write access and fall back to defaults when any link is absent.
 */
using Microsoft.Win32;
using CurveDrawerNS.Entities.RegistryManagerNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class RegistryPathStore : IRegistryManager
{
  public void SavePath(string absolutePath)
  {
    // Opened writable because child keys may be created under it; if this parent key does not
    // exist, the method returns and nothing is saved.
    RegistryKey hKeyHKLM = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\_FENROVEL_Files", true);

    if (hKeyHKLM == null) return;

    // This read-only open only tests whether the key exists; the key is then reopened writable so
    // the next level can be created or the value written.
    if (hKeyHKLM.OpenSubKey(@"CurveDrawer") == null)
    {
      hKeyHKLM.CreateSubKey(@"CurveDrawer");
      hKeyHKLM = hKeyHKLM.OpenSubKey(@"CurveDrawer", true);
    }
    else
    {
      hKeyHKLM = hKeyHKLM.OpenSubKey(@"CurveDrawer", true);
    }

    if (hKeyHKLM == null) return;

    if (hKeyHKLM.OpenSubKey(@"lastSolibri") == null)
    {
      hKeyHKLM.CreateSubKey(@"lastSolibri");
      hKeyHKLM = hKeyHKLM.OpenSubKey(@"lastSolibri", true);
    }
    else
    {
      hKeyHKLM = hKeyHKLM.OpenSubKey(@"lastSolibri", true);
    }

    if (hKeyHKLM == null) return;

    hKeyHKLM.SetValue("path", absolutePath);
  }


  public string GetPath()
  {
    RegistryKey hKeyHKLM = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\_FENROVEL_Files");
    RegistryKey subKeyCurveDrawer = hKeyHKLM?.OpenSubKey(@"CurveDrawer");
    RegistryKey subKeyLastSolibri = subKeyCurveDrawer?.OpenSubKey(@"lastSolibri");

    object keyValue = subKeyLastSolibri?.GetValue("path");

    // A missing key, a missing value or a non-string value all yield an empty string.
    return keyValue as string ?? string.Empty;
  }

  public void SaveStatus(bool isDopSave)
  {
    RegistryKey hKeyHKLM = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\_FENROVEL_Files", true);

    if (hKeyHKLM == null) return;

    if (hKeyHKLM.OpenSubKey(@"CurveDrawer") == null)
    {
      hKeyHKLM.CreateSubKey(@"CurveDrawer");
      hKeyHKLM = hKeyHKLM.OpenSubKey(@"CurveDrawer", true);
    }
    else
    {
      hKeyHKLM = hKeyHKLM.OpenSubKey(@"CurveDrawer", true);
    }

    if (hKeyHKLM == null) return;

    if (hKeyHKLM.OpenSubKey(@"lastSolibri") == null)
    {
      hKeyHKLM.CreateSubKey(@"lastSolibri");
      hKeyHKLM = hKeyHKLM.OpenSubKey(@"lastSolibri", true);
    }
    else
    {
      hKeyHKLM = hKeyHKLM.OpenSubKey(@"lastSolibri", true);
    }

    if (hKeyHKLM == null) return;

    // An int is stored, so the registry keeps it as a DWORD, which is the int that GetStatus
    // checks for.
    hKeyHKLM.SetValue("IsDopSave", isDopSave ? 1 : 0);
  }

  public bool GetStatus()
  {
    RegistryKey hKeyHKLM = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\_FENROVEL_Files");
    RegistryKey subKeyCurveDrawer = hKeyHKLM?.OpenSubKey(@"CurveDrawer");
    RegistryKey subKeyLastSolibri = subKeyCurveDrawer?.OpenSubKey(@"lastSolibri");

    object keyValue = subKeyLastSolibri?.GetValue("IsDopSave");

    // With no stored int the flag defaults to 1, so GetStatus returns true until SaveStatus(false)
    // has run.
    int res = keyValue is int ? (int)keyValue : 1;

    return res != 0;
  }
}
