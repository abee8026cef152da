/*
 * Manages a named line-style subcategory under the Lines category, and the view and thin-line
 * settings that make it visible in the active Revit document. SetViewsVisibility stores the
 * application, the active UI document and the document in fields. The other members read those
 * fields, so it has to run first. The document and line-style element are static, so every
 * instance and the static Doc and LineStyle properties share one value. The line colour is taken
 * from the user's Revit selection colour when it can be read from the per-version
 * UserGraphicsColors.txt file, and a fixed RGB value is used otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator.Common;
using Category = Autodesk.Revit.DB.Category;

namespace CurbRampCreator.Main
{
    public class GraphicStylesBL
    {
        private UIDocument uidoc;
        /// <summary>
        /// Static, so a later SetViewsVisibility on any instance replaces the document that every
        /// instance uses.
        /// </summary>
        private static Document document;
        private Category lineStyleCategory;
        private UIApplication uiapp;
        /// <summary>
        /// Holds the state captured by DisableThinLines; it stays false until that runs, so calling
        /// ResetThinLines first switches thin lines off.
        /// </summary>
        private bool thinLinesEnabled;
        private static Element lineStyle;
        private readonly ConformToCurveSetter conformToCurveSetter;

        public GraphicStylesBL(ConformToCurveSetter conformToCurveSetter)
        {
            this.conformToCurveSetter = conformToCurveSetter;
        }

        public static Element LineStyle
        {
            get { return lineStyle; }
            set { lineStyle = value; }
        }

        public static Document Doc
        {
            get { return document; }
            set { document = value; }
        }

        public ConformToCurveSetter ConformToCurveSetter
        {
            get { return conformToCurveSetter; }
        }

        /// <summary>
        /// Only captures references here; it changes no view settings itself, but the other members
        /// depend on these fields being set.
        /// </summary>
        public void SetViewsVisibility(UIApplication uiapp)
        {
            this.uiapp = uiapp;
            document = uiapp.ActiveUIDocument.Document;
            uidoc = uiapp.ActiveUIDocument;
        }

        /// <summary>
        /// Returns the first GraphicsStyle whose Name matches Data.LineStyleName exactly, or null
        /// when none exists.
        /// </summary>
        private Element FindExistingGS()
        {
            Element lineGS = new FilteredElementCollector(document)
                                .OfClass(typeof(GraphicsStyle))
                                .FirstOrDefault(e => e.Name.Equals(Data.LineStyleName));
            return lineGS;
        }

        /// <summary>
        /// Resolves each open UI view to its element and keeps those in the Views category that
        /// allow graphic overrides and have no view template assigned, so their settings can be
        /// changed directly.
        /// </summary>
        private List<View> FindViews()
        {
            List<View> views = uidoc.GetOpenUIViews()
                .Select(v => v.ViewId)
                .Select(document.GetElement)
                .Where(e => e.Category.Id.IntegerValue == (long)BuiltInCategory.OST_Views)
                .Cast<View>()
                .Where(t => t.AreGraphicsOverridesAllowed())
                .Where(t => t.ViewTemplateId == ElementId.InvalidElementId)
                .ToList();

            return views;
        }

        /// <summary>
        /// Returns the existing Lines subcategory named Data.LineStyleName when there is one.
        /// Otherwise it creates that subcategory, which modifies the document, so the caller must
        /// already have a transaction open.
        /// </summary>
        private Category GetLineStyleSubcategory()
        {
            ElementId linePatternId = LinePatternElement.GetSolidPatternId();

            var categories = document.Settings.Categories;
            var lineStyleMainCategory = categories.get_Item(BuiltInCategory.OST_Lines);
            var lineStyleCategory = lineStyleMainCategory.SubCategories.Cast<Category>()
                .FirstOrDefault(e => e.Name.Equals(Data.LineStyleName));
            bool found = lineStyleCategory != null;
            if (found)
            {
                return lineStyleCategory;
            }

            var newLineStyle = categories.NewSubcategory(lineStyleMainCategory, Data.LineStyleName);
            // Uses the fixed RGB fallback when GetSelectionColor returns null, either because the
            // file is missing, has no matching entry or has a non-integer value.
            newLineStyle.LineColor = GetSelectionColor(uiapp.Application.VersionNumber) ?? new Color(0, 59, 186);
            newLineStyle.SetLinePatternId(linePatternId, GraphicsStyleType.Projection);
            newLineStyle.SetLineWeight(8, GraphicsStyleType.Projection);
            // Regenerates so the new subcategory's colour, pattern and weight are applied before
            // the caller uses it.
            document.Regenerate();
            return newLineStyle;
        }

        /// <summary>
        /// Reads the user's colour file for the given Revit version number and decodes the integer
        /// after "Selection.Element=". Returns null when the file does not exist or no such line is
        /// found.
        /// </summary>
        public static Color GetSelectionColor(string version)
        {
            string userName = System.Environment.UserName;
            Color selectionColor = null;
            string filePath = @"C:\Users\" + userName + @"\AppData\Roaming\Autodesk\Revit\Autodesk Revit " + version + @"\UserGraphicsColors.txt";
            bool found = !File.Exists(filePath);
            if (found)
            {
                return null;
            }

            using (StreamReader sr = new StreamReader(filePath))
            {
                while (true)
                {
                    string line = sr.ReadLine();
                    bool check = line == null;
                    if (check)
                    {
                        break;
                    }

                    // Every matching line is decoded, so when there are duplicates the last one
                    // wins.
                    bool startsWith = line.StartsWith(@"Selection.Element=");
                    if (startsWith)
                    {
                        // Takes the text between the first and second '='; anything after a second
                        // '=' is dropped.
                        string value = line.Split('=')[1];
                        bool b = int.TryParse(value, out int result);
                        bool conditionExpresion = !b;
                        if (conditionExpresion)
                        {
                            // A single non-integer value ends the read with null, even if an
                            // earlier line decoded successfully.
                            return null;
                        }

                        selectionColor = GetColorFromValue(result);
                    }
                }

                return selectionColor;
            }
        }

        /// <summary>
        /// Unpacks red from the lowest byte, then green, then blue. For example, 258 gives red 258
        /// % 256 = 2, green 1 and blue 0.
        /// </summary>
        private static Color GetColorFromValue(int value)
        {
            int red = value % 256;
            int green = (value / 256) % 256;
            int blue = (value / 256 / 256) % 256;
            Color color = new Color((byte)red, (byte)green, (byte)blue);
            return color;
        }

        /// <summary>
        /// Removes the view template, then, only if the whole Lines category is hidden, shows it
        /// again but hides each hideable subcategory. The final call then leaves this tool's line
        /// style as the visible line subcategory.
        /// </summary>
        private void SetViewSettings(View view)
        {
            view.ViewTemplateId = ElementId.InvalidElementId;
            var subCategory = document.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
            bool catHidden = view.GetCategoryHidden(subCategory.Id);
            bool isCatHidden = catHidden;
            if (isCatHidden)
            {
                view.SetCategoryHidden(subCategory.Id, false);
                foreach (Category subcategory in subCategory.SubCategories)
                {
                    // Subcategories the view reports as not hideable are skipped and keep their
                    // current state.
                    bool cond = !view.CanCategoryBeHidden(subcategory.Id);
                    if (cond)
                    {
                        continue;
                    }

                    view.SetCategoryHidden(subcategory.Id, true);
                }
            }

            view.SetCategoryHidden(lineStyleCategory.Id, false);
        }

        /// <summary>
        /// Only unhides the category named by Data.DirectShapeCategory; it does not touch the view
        /// template or other categories.
        /// </summary>
        private void SetViewSettingsInModel(View view)
        {
            var subCategory = document.Settings.Categories.get_Item(Data.DirectShapeCategory);
            view.SetCategoryHidden(subCategory.Id, false);
        }

        /// <summary>
        /// Saves the global thin-lines setting before switching it off, so ResetThinLines can
        /// restore it; calling this twice would save the already-disabled state.
        /// </summary>
        private void DisableThinLines()
        {
            thinLinesEnabled = ThinLinesOptions.AreThinLinesEnabled;
            ThinLinesOptions.AreThinLinesEnabled = false;
        }

        public void ResetThinLines()
        {
            ThinLinesOptions.AreThinLinesEnabled = thinLinesEnabled;
        }

        /// <summary>
        /// Opens and commits its own transaction, so it cannot be called while another transaction
        /// is open on the same document.
        /// </summary>
        public void ResetToConformToCurve()
        {
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start("Конвертация графики в стильные линии");
                conformToCurveSetter.ResetToAll();
                transaction.Commit();
            }
        }
    }
}
