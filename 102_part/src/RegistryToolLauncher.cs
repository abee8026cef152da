/*
 * Finds an installed tool through the local machine registry by scanning subkeys for two matching
 * values, then starts an executable with an argument cut from that tool's registered command.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace ResultingSurfaceIoC; // the surface tool's own global classes, with 177's: other parts hold global classes of the same names

internal sealed class RegistryToolLauncher : ICacheReset
{
   public void LaunchInstalledTool()
   {
      RegistryKey rootKey = Registry.LocalMachine.OpenSubKey("REGISTRY_KEY_PATH");
      if (rootKey == null)
      {
         return;
      }

      foreach (string subKeyName in rootKey.GetSubKeyNames())
      {
         RegistryKey subKey = rootKey.OpenSubKey(subKeyName);
         // Convert.ToString turns a missing value into an empty string, so a subkey lacking either
         // value just fails the match instead of throwing.
         if (subKey != null
             && Convert.ToString(subKey.GetValue("MATCH_VALUE_NAME_1")).Equals("EXPECTED_VALUE_1")
             && Convert.ToString(subKey.GetValue("MATCH_VALUE_NAME_2")).Equals("EXPECTED_VALUE_2"))
         {
            string commandValue = Convert.ToString(subKey.GetValue("COMMAND_VALUE_NAME"));
            int markerIndex = commandValue.IndexOf("MARKER");
            // A matching subkey without the marker ends the whole search; later subkeys are not
            // tried.
            if (markerIndex < 0)
            {
               return;
            }

            // The argument runs from the marker to the end of the command, marker included.
            string argument = commandValue.Substring(markerIndex);
            new Process
            {
               StartInfo =
               {
                  FileName = "EXECUTABLE_NAME",
                  Arguments = "ARGUMENTS_PREFIX" + argument + "ARGUMENTS_SUFFIX"
               }
            }.Start();
            // Only the first matching subkey ever launches a process.
            return;
         }
      }
   }
}
