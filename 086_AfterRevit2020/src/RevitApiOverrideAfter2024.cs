/*
 * Reads and sets Revit's canvas theme through UIThemeManager.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;

namespace AfterRevit2020
{
    public static class RevitApiOverrideAfter2024
    {
        public static int GetCurrentCanvasTheme()
        {
            // Exposes the theme as a plain int.
            return (int)UIThemeManager.CurrentCanvasTheme;
        }

        public static void SetCanvasTheme(int canvasTheme)
        {
            // Casts the int straight back to UITheme.
            UIThemeManager.CurrentCanvasTheme = (UITheme)canvasTheme;
        }
    }
}
