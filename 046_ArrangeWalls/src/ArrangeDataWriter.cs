/*
 * Saves arrange settings into document storage: first as one JSON string of an ArrangeDataStorage
 * filled from the data, and when that throws, as separate fields written through the WriteValue
 * overloads, which turn numbers and flags into strings. Save opens its own transaction only when
 * the document is not already modifiable, so it works inside a caller's transaction or on its own,
 * and it commits only a transaction it started itself. CategoryPredicates supplies the tests that
 * reduce the target category list to one flag per group on the fallback path.
 */
using System;
using System.Linq;
using ArrangeWalls.BL;
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using Storage;

/// <summary>
/// 配置設定をドキュメントへ保存する
/// </summary>
internal static partial class ArrangeDataWriter
{
    /// <summary>
    /// 配置設定の保存
    /// JSONに変換できない場合は項目ごとに書き込む
    /// </summary>
    public static void Save(Document document, ArrangeData data)
    {
        // The transaction object is always created but only started here; when the document is
        // already modifiable, the writes go into whatever the caller has open and HasStarted stays
        // false.
        var transaction = new Transaction(document);
        if (!document.IsModifiable)
            transaction.Start(StringPool.Get2(-430928474));

        var storage = new ClDataStorage(document);
        var dataStorage = new ArrangeDataStorage();
        // The data is copied into the storage shape first, so the JSON path and the fallback
        // fields read the same values.
        dataStorage.SetArrangeData(data);

        try
        {
            // Any exception from serialization or from this write lands in the catch below, which
            // then writes field by field instead.
            var json = JsonConvert.SerializeObject(dataStorage);
            WriteValue(document, storage, StringPool.Get2(-430928736), json);
        }
        catch (Exception)
        {
            // The fallback stores the absolute value of each measure and passes false, so the
            // number is written as its own text without unit conversion; for example, a Depth of
            // -150 is stored as "150".
            WriteValue(document, storage, StringPool.Get2(-430928711), Math.Abs(dataStorage.MinimumHeight), false);
            WriteValue(document, storage, StringPool.Get2(-430928559), Math.Abs(dataStorage.Depth), false);
            WriteValue(document, storage, StringPool.Get2(-430928637), Math.Abs(dataStorage.StepRoundOff), false);
            WriteValue(document, storage, StringPool.Get2(-430928543), Math.Abs(dataStorage.StepOffset), false);
            WriteValue(document, storage, StringPool.Get2(-430928532), Math.Abs(dataStorage.DistanceToReference), false);
            WriteValue(document, storage, StringPool.Get2(-430928617), Math.Abs(dataStorage.MainPart), false);
            WriteValue(document, storage, StringPool.Get2(-430928599), Math.Abs(dataStorage.LeftOver), false);
            // The bool overload stores one of two pooled strings for the flag.
            WriteValue(document, storage, StringPool.Get2(-430928586), dataStorage.IsLengthPatternEnabled);
            // Each category flag is true when at least one target category passes either predicate
            // of its group, so an empty category list writes false for every group.
            WriteValue(document, storage, StringPool.Get2(-430928736),
                dataStorage.TargetCategories.Any(CategoryPredicates.Instance.IsWallCategoryOne)
                || dataStorage.TargetCategories.Any(CategoryPredicates.Instance.IsWallCategoryTwo));
            WriteValue(document, storage, StringPool.Get2(-430928506),
                dataStorage.TargetCategories.Any(CategoryPredicates.Instance.IsFloorCategoryOne)
                || dataStorage.TargetCategories.Any(CategoryPredicates.Instance.IsFloorCategoryTwo));
            WriteValue(document, storage, StringPool.Get2(-430928407),
                dataStorage.TargetCategories.Any(CategoryPredicates.Instance.IsRoofCategory));
            WriteValue(document, storage, StringPool.Get2(-430928391),
                dataStorage.TargetCategories.Any(CategoryPredicates.Instance.IsCeilingCategory));
            WriteValue(document, storage, StringPool.Get2(-430928429), dataStorage.IsManualSelection);
        }

        // Only a transaction opened by this method is committed; a caller's transaction is left
        // for the caller to finish.
        if (transaction.HasStarted())
            transaction.Commit();
    }

    /// <summary>
    /// 数値の書き込み
    /// </summary>
    private static void WriteValue(Document document, ClDataStorage storage, string key, double value, bool convertUnits)
    {
        // With convertUnits true, the value is converted as a length to internal units before
        // being turned into text; otherwise the value's own ToString is stored.
        storage.WriteField(key, convertUnits
            ? new clOldConnector(document).ConvertToInternalUnits(document, value, InternalUnitType.Length).ToString()
            : value.ToString());
    }

    /// <summary>
    /// 真偽値の書き込み
    /// </summary>
    private static void WriteValue(Document document, ClDataStorage storage, string key, bool value)
    {
        // Booleans are stored as one of two fixed pooled strings rather than as bool.ToString.
        storage.WriteField(key, value ? StringPool.Get2(-430928719) : StringPool.Get2(-430928567));
    }

    /// <summary>
    /// 文字列の書き込み
    /// </summary>
    private static void WriteValue(Document document, ClDataStorage storage, string key, string value)
    {
        storage.WriteField(key, value);
    }

    /// <summary>
    /// 対象カテゴリの判定
    /// </summary>
    private sealed partial class CategoryPredicates
    {
        /// <summary>
        /// A shared instance lets the predicates be passed as method groups to Any.
        /// </summary>
        public static readonly CategoryPredicates Instance = new CategoryPredicates();

        // The flags are the loader's older fields: walls (topography and its second category), stairs and ramps,
        // roofs, and floors.
        public bool IsWallCategoryOne(BuiltInCategory category) => category == BuiltInCategory.OST_Topography;

        /// <summary>
        /// This compares against a category given only by its numeric value.
        /// </summary>
        public bool IsWallCategoryTwo(BuiltInCategory category) => category == (BuiltInCategory)(-2001341);

        public bool IsFloorCategoryOne(BuiltInCategory category) => category == BuiltInCategory.OST_Stairs;

        public bool IsFloorCategoryTwo(BuiltInCategory category) => category == BuiltInCategory.OST_Ramps;

        public bool IsRoofCategory(BuiltInCategory category) => category == BuiltInCategory.OST_Roofs;

        public bool IsCeilingCategory(BuiltInCategory category) => category == BuiltInCategory.OST_Floors;
    }
}
