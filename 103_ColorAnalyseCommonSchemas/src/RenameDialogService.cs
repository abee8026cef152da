/*
 * Opens a modal rename dialog pre-filled with a proposed name and returns the confirmed name, or
 * null if the user did not confirm. When creating, the proposal bumps a trailing number past names
 * already in use; when renaming, the current name is kept.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.RenameVIewNS.MVVM.View;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;

/// <summary>
/// 实现类 重命名界面的入口
/// </summary>
internal sealed class RenameDialogService : IStringLocalizer
{
 

    public string Localize(UIApplication uiApplication, string name, IList<string> currentNames,NameConflictAction createOrRename)
    {
        var model = new RenameDialogViewModel(GetNewSchemaName(name, createOrRename, currentNames),createOrRename);
        var renameWindow = new RenameWindow {DataContext = model};
        renameWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        // Makes the host process's main window the owner, so the dialog stays in front of it.
        SetParentProcess(renameWindow, Process.GetCurrentProcess().MainWindowHandle);

        // Blocks until the window closes, and only then is the model's OK state read.
        renameWindow.ShowDialog();

        return model.IsOkClicked() ? model.NewName : null;



    }

    
    private void SetParentProcess(Window window, IntPtr revitParentProcessHandle)
    {
        var windowHelper = new WindowInteropHelper(window) { Owner = revitParentProcessHandle };
    }

    private string GetNewSchemaName(string textOrigin,NameConflictAction createOrRename,IList<string> currentNames)
    {
        // Renaming proposes the current name unchanged.
        if (createOrRename.Equals(NameConflictAction.Rename))
        {
            return textOrigin;
        }

        // A name with no space, or whose last word is not an integer, gets the plus suffix instead
        // of a number.
        var strings = textOrigin.Split(' ').ToList();
        if (strings.Count < 2)
        {
            return AppendName(textOrigin);
        }

        if (!int.TryParse(strings.LastOrDefault(), System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture, out int digit))
        {
            return AppendName(textOrigin);
        }

        var head = strings.GetRange(0, strings.Count - 1);
        string prefix = string.Join(" ", head);

        // Tries up to 100 successors of the trailing number and takes the first one not in use.
        // For example, "Scheme 3" with "Scheme 4" taken tries "Scheme 4" and then returns "Scheme
        // 5". If all 100 are taken, the plus suffix is used.
        return Enumerable.Range(digit + 1, 100).Select(x => prefix + " " + x).FirstOrDefault(x => !currentNames.Contains(x))?? AppendName(textOrigin);
    }

    private string AppendName(string name)
    {
        // For example, "Scheme" becomes "Scheme + ".
        return  name + " +" + " " ;
    }


}
