// Stand-in for the host (Revit API): the host's colour picker; with no user here it prints itself and is cancelled.
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class ColorSelectionDialog : IDisposable
    {
        public void Dispose() { }

        public Color OriginalColor { get; set; }

        public Color SelectedColor { get; set; }

        public ItemSelectionDialogResult Show()
        {
            Console.WriteLine("ColorSelectionDialog");
            return ItemSelectionDialogResult.Canceled;
        }
    }
}
