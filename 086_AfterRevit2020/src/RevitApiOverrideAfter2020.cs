/*
 * Thin static wrappers over the Revit API create image types, floors, ceilings, toposolids and
 * family instances, and group toposolid types into a dictionary keyed by family name plus a
 * caller-given postfix. GetHighlightSettings first asks ColorOptions for the selection and
 * preselection colors and the semitransparency flag. If that throws, it builds a per-user,
 * per-version settings file path, scans the file for three keyed lines and decodes the OLE-packed
 * colors with FromOle. Any value it cannot find falls back to a fixed default color or to true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace AfterRevit2020
{
    public static class RevitApiOverrideAfter2020
    {
        public static ImageType CreateImageType(Document doc, string path)
        {
            // Stays null if building the options or ImageType.Create throws, so callers must
            // handle a null result.
            var imageType = (ImageType)null;
            try
            {
                var imageTypeOptions = new ImageTypeOptions(path, false, ImageTypeSource.Import);
                imageType = ImageType.Create(doc, imageTypeOptions);
            }catch(Exception ex) { } 
 
            return imageType;
        }

        public static Floor CreateFloor(Document doc, List<CurveLoop> curveLoops, ElementId floorTypeId, ElementId levelId)
        {
            return Floor.Create(doc, curveLoops, floorTypeId, levelId);
        }

        public static Ceiling CreateCeiling(Document doc, List<CurveLoop> curveLoops, ElementId ceilingTypeId, ElementId levelId)
        {
            return Ceiling.Create(doc, curveLoops, ceilingTypeId, levelId);
        }

         public static Element CreateToposolid(Document doc, List<CurveLoop> curveLoops, ElementId toposolidTypeId, ElementId levelId)
        {
            return Toposolid.Create(doc, curveLoops, toposolidTypeId, levelId);
        }

        public static Dictionary<string, List<ElementType>> GetToposolidTypes(Document doc, string postfix)
        {
            var toposolidTypes = new FilteredElementCollector(doc)
                .OfClass(typeof(ToposolidType))
                .Cast<ToposolidType>()
                .GroupBy(x => x.FamilyName)
                .ToDictionary(x => x.Key + postfix, x => x.Cast<ElementType>().ToList());

            return toposolidTypes; 
        }

        public static FamilyInstance CreateFamilyInstance(XYZ point, FamilySymbol familySymbol, Level level, StructuralType structuralType)
        {
            FamilyInstance familyInstance = (FamilyInstance)null;

            // Uses the symbol's own document, so the instance is created wherever the symbol
            // lives.
            familyInstance = familySymbol.Document.Create.NewFamilyInstance(point, familySymbol, level, structuralType);

            return familyInstance;
        }

        public static (Color, Color, bool) GetHighlightSettings(Application app)
        {
            var settings = default((Color, Color, bool));
            try
            {
                var colorOptions = ColorOptions.GetColorOptions();
                settings = (colorOptions.SelectionColor, colorOptions.PreselectionColor, colorOptions.SelectionSemitransparent);
            }
            catch
            {
                Color selectionColor = null;
                Color preselectionColor = null;
                bool? semitransparent = null;

                // Concatenates looked-up path pieces with the current Windows user name and the
                // Revit version number, so each user and version gets its own file.
                var settingsPath = ResourceStrings.LookupString(10996) + System.Environment.UserName + ResourceStrings.LookupString(11002) + app.VersionNumber + ResourceStrings.LookupString(10794);

                if (!File.Exists(settingsPath))
                {
                    // Without the file, both colors get the same default and semitransparency is
                    // assumed on.
                    return (new Color(0, (byte)ConstantTable.GetValue(6), (byte)ConstantTable.GetValue(7)),
                        new Color(0, (byte)ConstantTable.GetValue(6), (byte)ConstantTable.GetValue(7)),
                        true);
                }

                using (var reader = new StreamReader(settingsPath))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.StartsWith(ResourceStrings.LookupString(10801)))
                        {
                            // Takes the field after the first separator character; a non-integer
                            // there skips the rest of this line's checks, including the
                            // early-return test.
                            var text = line.Split((char)ConstantTable.GetValue(8))[1];
                            if (!int.TryParse(text, out var value))
                                continue;
                            selectionColor = FromOle(value);
                        }

                        if (line.StartsWith(ResourceStrings.LookupString(10757)))
                        {
                            var text = line.Split((char)ConstantTable.GetValue(8))[1];
                            if (!int.TryParse(text, out var value))
                                continue;
                            preselectionColor = FromOle(value);
                        }

                        if (line.StartsWith(ResourceStrings.LookupString(10772)))
                        {
                            var text = line.Split((char)ConstantTable.GetValue(8))[1];
                            if (!int.TryParse(text, out var value))
                                continue;
                            // Only an exact value of 1 counts as semitransparent; any other
                            // integer means off.
                            semitransparent = value == 1;
                        }

                        // Returns as soon as all three keys have been read, leaving the rest of
                        // the file unread.
                        if (selectionColor != null && semitransparent.HasValue && preselectionColor != null)
                            return (selectionColor, preselectionColor, semitransparent.Value);
                    }

                    // Fills each missing entry on its own: an absent color gets the default and an
                    // absent flag becomes true.
                    settings = (selectionColor ?? new Color(0, (byte)ConstantTable.GetValue(6), (byte)ConstantTable.GetValue(7)),
                        preselectionColor ?? new Color(0, (byte)ConstantTable.GetValue(6), (byte)ConstantTable.GetValue(7)),
                        semitransparent.GetValueOrDefault(true));
                }
            }

            return settings;
        }

        private static Color FromOle(int value)
        {
            // Unpacks an OLE color, with red in the low byte, e.g. 197121 = 3·65536 + 2·256 + 1
            // gives red 1, green 2, blue 3.
            var red = value % 256;
            var green = value / 256 % 256;
            var blue = value / 65536 % 256;

            return new Color((byte)red, (byte)green, (byte)blue);
        }
    }
}
