/*
 * Loads wall-arrangement settings stored in a Revit document and turns them into an ArrangeData
 * object. LoadArrangeData first tries one JSON record. If that fails, it rebuilds the settings
 * from separate legacy fields, parsing numbers through GetValidStringData and flags through
 * AsBoolean, and it maps the flags to a list of target categories. A transaction is opened around
 * the reads only when none is already open. A MainPart of zero is replaced before the result is
 * returned.
 */
using Storage;
using ArrangeWalls.BL;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

sealed class ArrangeDataLoader
{
    public static ArrangeData LoadArrangeData(Document document)
    {
        // Created every time, but started only when the document is not modifiable, meaning no
        // caller transaction is running; otherwise the reads run inside the caller's transaction.
        Transaction tr = new Transaction(document);

        if (!document.IsModifiable)
            tr.Start("Чтение парметров Armaturing");

        ArrangeDataStorage arrangeDataStorage = new ArrangeDataStorage();
        ClDataStorage DataStorage = new ClDataStorage(document);

        // прочитаем данные из Json
        try
        {
            // The whole settings record is one JSON string under this key. Any failure reading or
            // deserializing it, including a null string, which JsonConvert rejects, drops to the
            // legacy field-by-field path.
            string strJson = DataStorage.ReadField("WallArrange", "1");
            arrangeDataStorage = Newtonsoft.Json.JsonConvert.DeserializeObject<ArrangeDataStorage>(strJson);
        }
        catch
        {
            // запись в старом формате
            try
            {
                arrangeDataStorage.MinimumHeight = ReadDoubleWithValidation(DataStorage, "minimumHeight.ArchIntelligence", "N2");
                arrangeDataStorage.Depth = ReadDoubleWithValidation(DataStorage, "depth.ArchIntelligence", "N2");
                arrangeDataStorage.StepOffset = ReadDoubleWithValidation(DataStorage, "stepOffset.ArchIntelligence", "1");
                arrangeDataStorage.DistanceToReference = ReadDoubleWithValidation(DataStorage, "distanceToReference.ArchIntelligence", "N2");
                arrangeDataStorage.StepRoundOff = ReadDoubleWithValidation(DataStorage, "StepRoundOff.ArchIntelligence", "N2");
                arrangeDataStorage.MainPart = ReadDoubleWithValidation(DataStorage, "MainPart.ArchIntelligence", "1");
                arrangeDataStorage.LeftOver = ReadDoubleWithValidation(DataStorage, "LeftOver.ArchIntelligence", "N2");
                arrangeDataStorage.IsLengthPatternEnabled = DataStorage.ReadField("IsLengthPatternEnabled.ArchIntelligence", "N2") == "1";
                arrangeDataStorage.IsManualSelection = AsBoolean(DataStorage.ReadField("IsManualSelection.ArchIntelligence", 0.ToString()));

                // The same key that holds the JSON record is read here as a plain flag.
                bool isWallsSelected = AsBoolean(DataStorage.ReadField("WallArrange", "1"));
                bool isStrucSelected = AsBoolean(DataStorage.ReadField("isStrucSelected.ArchIntelligence", "1"));
                bool isStairSelected = AsBoolean(DataStorage.ReadField("isStairSelected.ArchIntelligence", "1"));
                bool isFloorSelected = AsBoolean(DataStorage.ReadField("isFloorSelected.ArchIntelligence", "1"));

                List<BuiltInCategory> arrangeCategories = new List<BuiltInCategory>();

                if (isWallsSelected)
                {
                    arrangeCategories.Add(BuiltInCategory.OST_Topography);
                    arrangeCategories.Add((BuiltInCategory)(-2001341));

                    // VersionNumber is parsed as an integer and compared with 2024, so the extra
                    // numeric category is added only on that version or later.
                    if (int.Parse(document.Application.VersionNumber) >= 2024)
                    {
                        try
                        {
                            arrangeCategories.Add((BuiltInCategory)(-2001079));
                        }
                        catch { }
                    }
                }
                if (isStrucSelected)
                    arrangeCategories.Add(BuiltInCategory.OST_Floors);
                if (isStairSelected)
                    arrangeCategories.Add(BuiltInCategory.OST_Roofs);
                if (isFloorSelected)
                {
                    arrangeCategories.Add(BuiltInCategory.OST_Stairs);
                    arrangeCategories.Add(BuiltInCategory.OST_Ramps);
                }

                // Roads are added whatever the flags say; from version 2022 one more numeric
                // category follows.
                arrangeCategories.Add(BuiltInCategory.OST_Roads);
                if (int.Parse(document.Application.VersionNumber) >= 2022)
                {
                    try
                    {
                        arrangeCategories.Add((BuiltInCategory)(-2001036));
                    }
                    catch { }
                }

                arrangeDataStorage.TargetCategories = arrangeCategories;
            }
            catch
            {

            }
        }

        // Commits only a transaction started above; a caller's transaction is left open.
        if (tr.HasStarted())
            tr.Commit();

        var arrangeData = arrangeDataStorage.GetArrangeData();

        // A MainPart that comes out as zero, whether stored or defaulted, is replaced by 1.
        if (arrangeData.MainPart.Equals(0d))
        {
            arrangeData.MainPart = 1;
        }

        return arrangeData;
    }

    private static double ReadDoubleWithValidation(ClDataStorage classDataStorage, string Field, string format)
    {
        return Convert.ToDouble(GetValidStringData(classDataStorage.ReadField(Field, format)));
    }

    /// <summary>
    /// Accepts "1" or "true" in any casing. A null string fails the first test and then throws on
    /// ToUpper.
    /// </summary>
    private static bool AsBoolean(string str)
    {
        return (str == "1") || (str.ToUpper() == ("TRUE"));
    }

    /// <summary>
    /// Replaces every comma and dot with the current culture's currency decimal separator. As a
    /// result, "1.25" and "1,25" both parse to 1.25 whichever separator the culture uses.
    /// </summary>
    private static string GetValidStringData(string str)
    {
        char thousandSeparator = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];

        var correctStr = str.Replace(',', thousandSeparator).Replace('.', thousandSeparator);

        return correctStr;
    }
}
