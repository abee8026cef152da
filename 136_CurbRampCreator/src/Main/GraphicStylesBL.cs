/*
 * Holds the Revit document state used to style and show the curb ramp guide lines in views.
 * SetViewsVisibility caches the application, UI document and document. The static _doc it fills is
 * shared by every instance and by the static Doc property, and most helpers read it, so
 * SetViewsVisibility must run first. These helpers find or create the line subcategory, pick the
 * views and change category visibility. The subcategory colour comes from the user's Revit.ini
 * when it can be read. The thin-lines option is saved and later restored, and conform-to-curve
 * settings can be reset in their own transaction.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator.Common;
using static CurbRampCreator.Common.Data;

namespace CurbRampCreator.Main
{
    public class GraphicStylesBL
    {
        private UIDocument _uiDoc;
        /// <summary>
        /// Static, so one document is seen by every instance and by the Doc property; the last
        /// SetViewsVisibility call or Doc assignment wins.
        /// </summary>
        private static Document _doc;
        private Category _directShapeProjectCategory;
        private UIApplication _uiapp;
        /// <summary>
        /// Thin-lines setting captured by SetThinLines and written back by ResetThinLines; false
        /// until SetThinLines runs.
        /// </summary>
        private bool _thinLines;
        /// <summary>
        /// Static backing field of LineStyle, shared across instances.
        /// </summary>
        private static Element _selectionStyle;
        private readonly ConformToCurveSetter _conformToCurveSetter;

        public GraphicStylesBL(ConformToCurveSetter conformToCurveSetter)
        {
            _conformToCurveSetter = conformToCurveSetter;
        }

        public static Element LineStyle
        {
            get { return _selectionStyle; }
            set { _selectionStyle = value; }
        }

        public static Document Doc
        {
            get { return _doc; }
            set { _doc = value; }
        }

        public ConformToCurveSetter ConformToCurveSetter
        {
            get { return _conformToCurveSetter; }
        }

        /// <summary>
        /// Only caches the application, the active UI document and its document. Call it before any
        /// member that reads _doc, _uiDoc or _uiapp. Because _doc is static, calling it replaces
        /// the document for all instances.
        /// </summary>
        public void SetViewsVisibility(UIApplication uiapp)
        {
            _uiapp = uiapp;
            _doc = uiapp.ActiveUIDocument.Document;
            _uiDoc = uiapp.ActiveUIDocument;
        }

        /// <summary>
        /// Returns the first GraphicsStyle whose name equals LineStyleName, or null when none
        /// exists.
        /// </summary>
        private Element GetSelectionLineGraphicStyle()
        {
            Element selectionStyle =
                (from elem in new FilteredElementCollector(_doc).OfClass(typeof(GraphicsStyle))
                 where elem.Name == LineStyleName
                 select elem).FirstOrDefault();
            return selectionStyle;
        }

        /// <summary>
        /// Keeps only open views that are 3D or plan views and are neither templates nor internal.
        /// Open sections, sheets or schedules are left out.
        /// </summary>
        private List<View> GetAppropriateViews()
        {
            List<View> appropriateViews = (from UIView view in _uiDoc.GetOpenUIViews()
                                           let possibleView = _doc.GetElement(view.ViewId)
                                           where possibleView is View3D || possibleView is ViewPlan
                                           where !((View)possibleView).IsTemplate && ((View)possibleView).ViewType != ViewType.Internal
                                           select possibleView as View).ToList();
            return appropriateViews;
        }

        /// <summary>
        /// Returns an existing Lines subcategory named GroupName if one is found. Otherwise it
        /// creates a subcategory named LineStyleName. Creating it changes the document, so an open
        /// transaction is needed.
        /// </summary>
        private Category SetSelectionLineGraphicStyle()
        {
            Categories categories = _doc.Settings.Categories;
            Category lines = categories.get_Item(BuiltInCategory.OST_Lines);
            Category curbRampGroup = lines.SubCategories.Cast<Category>().FirstOrDefault(cat => cat.Name == GroupName);
            if (curbRampGroup != null)
                return curbRampGroup;

            Category selectionStyle = categories.NewSubcategory(lines, LineStyleName);
            // Uses the selection colour from Revit.ini for the running version and falls back to
            // the fixed RGB value when the file is missing or its value is not an integer.
            selectionStyle.LineColor = GetSelectionColor(_uiapp.Application.VersionNumber) ?? new Color(0, 59, 186);

            ElementId id = LinePatternElement.GetSolidPatternId();
            selectionStyle.SetLinePatternId(id, GraphicsStyleType.Projection);

            selectionStyle.SetLineWeight(8, GraphicsStyleType.Projection);
            // Regenerates so the new subcategory and its pattern and weight are in effect before
            // the caller uses it.
            _doc.Regenerate();
            return selectionStyle;
        }

        /// <summary>
        /// Scans the whole file. When several lines start with selecLine, the last one wins. A
        /// non-integer value returns null at once, and a missing file or no matching line also
        /// gives null.
        /// </summary>
        public static Color GetSelectionColor(string version)
        {
            var username = Environment.UserName;
            Color color = null;
            string filepath = @"C:\Users\" + username + @"\AppData\Roaming\Autodesk\Revit\Autodesk Revit " + version + @"\Revit.ini";
            if (!File.Exists(filepath))
                return null;

            using (StreamReader reader = new StreamReader(filepath))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith(selecLine))
                    {
                        // Takes the text after the first '=', up to any second '='.
                        string profileString = line.Split('=')[1];
                        if (!int.TryParse(profileString, out int rgb))
                        {
                            return null;
                        }

                        color = GetRGBColorFromString(rgb);
                    }
                }
                return color;
            }

        }

        /// <summary>
        /// Red is the low byte, green the next and blue the third. For example, 197121 = 3*65536 +
        /// 2*256 + 1 gives r=1, g=2, b=3. Bits above the third byte are dropped by the % 256.
        /// </summary>
        private static Color GetRGBColorFromString(int rgb)
        {
            int r = rgb % 256;
            int g = (rgb / 256) % 256;
            int b = (rgb / (256 * 256)) % 256;
            Color color = new Color((byte)r, (byte)g, (byte)b);
            return color;
        }

        /// <summary>
        /// Detaches the view template first, so the template no longer governs the category
        /// visibility set below.
        /// </summary>
        private void SetViewsProperties(View view)
        {
            view.ViewTemplateId = ElementId.InvalidElementId;

            Category lines = _doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
            bool isLinesHidden = view.GetCategoryHidden(lines.Id);
            if (isLinesHidden)
            {
                // Showing Lines would show all its subcategories, so each one that may be hidden
                // is hidden again; those that cannot be hidden are skipped.
                view.SetCategoryHidden(lines.Id, false);

                foreach (Category cat in lines.SubCategories)
                {
                    if (!view.CanCategoryBeHidden(cat.Id))
                        continue;
                    view.SetCategoryHidden(cat.Id, true);
                }
            }

            // Relies on _directShapeProjectCategory being set. It is shown whether or not Lines
            // was hidden.
            view.SetCategoryHidden(_directShapeProjectCategory.Id, false);
        }

        private void SetViewFloorLinePropeties(View view)
        {
            // The local name lines holds the category given by DirectShapeCategory, not the Lines
            // category.
            Category lines = _doc.Settings.Categories.get_Item(DirectShapeCategory);

            view.SetCategoryHidden(lines.Id, false);
        }

        /// <summary>
        /// Saves the current setting before switching thin lines off. Call it before
        /// ResetThinLines, which writes the saved value back.
        /// </summary>
        private void SetThinLines()
        {
            _thinLines = ThinLinesOptions.AreThinLinesEnabled;
            ThinLinesOptions.AreThinLinesEnabled = false;
        }

        public void ResetThinLines()
        {
            ThinLinesOptions.AreThinLinesEnabled = _thinLines;

        }

        /// <summary>
        /// Runs ResetToAll inside its own transaction on _doc. It needs _doc set and no other
        /// transaction open on that document.
        /// </summary>
        public void ResetToConformToCurve()
        {
            using (Transaction t = new Transaction(_doc))
            {
                t.Start("Reset to ConfromToCurve");
                _conformToCurveSetter.ResetToAll();
                t.Commit();
            }
        }
    }
}
