/*
 * Loads and saves the option bar settings for three elevation view models, using values kept in
 * the project document. The two Read methods fill a text note type list and a base level list,
 * then preselect the stored choice, falling back to the first entry when it is missing. The base
 * level list has three fixed entries plus every Level with its rounded elevation.
 * ReadModifyCheckElevation takes its preselection from the selected text notes instead of storage.
 * Write sends each view model to an overload that stores each setting through its own call; the
 * shared keys are KeyRevitColor, KeyRevitTextType and KeyUseMark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Data;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Storage;
using ML2.NewPickObjectAndOptionsBar.View.Entities;
using ML2.NewPickObjectAndOptionsBar.View.ViewModels;
using ML2.NewPickObjectAndOptionsBar.StorageUtils;
using ML2.Entities.IsogypsumNotes;

namespace ML2.NewPickObjectAndOptionsBar.View.DBStorage
{
    /// <summary>
    /// Holds no state: every method takes the Document and works through a new ClDataStorage or the
    /// MLNewOptionBarStorage helpers.
    /// </summary>
    public static class ModelLineSettingsProjectStorageReadAndWrite
    {
        /// <summary>
        /// 資料を読み込みViewModelに適用する
        /// </summary>
        public static void ReadSetElevation(Document doc, SetElevationViewModel viewModel)
        {
            // The read runs inside a transaction. If any step throws before Commit, the finally
            // block disposes the started transaction, and Revit rolls it back.
            Transaction ReadDataTransaction = new Transaction(doc);
            try
            {
                ReadDataTransaction.Start("LoadDataStart");
                ClDataStorage ClData = new ClDataStorage(doc);

                //ColorLabel(Revit図色ラベル)表示用
                string sColor = ClData.ReadField(MLNewOptionsBarStorageKeys.KeyRevitColor, System.Drawing.Color.Black.ToArgb().ToString());
                // The color is stored as the decimal string of a 32-bit ARGB int; when the key is
                // absent, the default is black's ARGB value. Only the RGB parts reach the view
                // model, so alpha is dropped.
                System.Drawing.Color col = System.Drawing.Color.FromArgb(Convert.ToInt32(sColor));
                viewModel.RevitColor = new Autodesk.Revit.DB.Color(col.R, col.G, col.B);

                // コンボボックスのリスト
                List<clLineType> lineTypeList = new FilteredElementCollector(doc)
                    .OfClass(typeof(TextNoteType))
                    .WhereElementIsElementType()
                    .Cast<TextNoteType>()
                    .ToList()
                    .Select(x => new clLineType(x.Name, x.Id.ToString()))
                    .ToList();
                // Holds every text note type in the document as its name plus its element id
                // string, in collector order.
                viewModel.LineTypeList = lineTypeList;

                //以前使った線種
                string selectedLineName = ClData.ReadField(MLNewOptionsBarStorageKeys.KeyRevitTextType, string.Empty);
                // The stored type is matched by name, not by id, so a renamed type no longer
                // matches; if two types share a name, the first in the list wins.
                var similarLineType = lineTypeList.Where(x => x.Name == selectedLineName);


                if (similarLineType.Any())
                {
                    viewModel.SelectedLineType = similarLineType.First();
                }
                else
                {
                    // With no match, the first type is chosen; if the document has no text note
                    // types, SelectedLineType is left as it was.
                    if (lineTypeList.Count > 0)
                    {
                        viewModel.SelectedLineType = lineTypeList[0];
                    }
                }

                //チェックマーク作成on/off
                viewModel.UseMark = ClData.ReadBoolField(MLNewOptionsBarStorageKeys.KeyUseMark, false);

                // Unit and accuracy come from the document's Length format options, so the level
                // labels follow the project's display units and rounding step.
                ForgeTypeId doubleUnit = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();
                double digit = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).Accuracy;

                //レベルドロップダウン作成
                List<clLevelType> crLevelList = new List<clLevelType>();
                // Three fixed entries come first, all grouped under the same heading. Their ids
                // are "", "Elevation" and "Survey", and these ids are the keys stored for them
                // instead of an element id.
                crLevelList.Add(new clLevelType(
                                                TextResources.GetTextItem(TextResources.ComboItems, "txt_NoDesignation"),
                                                "",
                                        TextResources.GetTextItem(TextResources.ComboItems, "txt_Recommend")));
                crLevelList.Add(new clLevelType(
                                                TextResources.GetTextItem(TextResources.ComboItems, "txt_ProjectBasePoint"),
                                                "Elevation",
                                        TextResources.GetTextItem(TextResources.ComboItems, "txt_Recommend")));
                crLevelList.Add(new clLevelType(
                                            TextResources.GetTextItem(TextResources.ComboItems, "txt_SurveyPoint"),
                                            "Survey",
                                        TextResources.GetTextItem(TextResources.ComboItems, "txt_Recommend")));

                FilteredElementCollector FilEleColl = new FilteredElementCollector(doc);
                // Collects every Level in the document; each is cast back to Level below, so ids
                // here are levels only.
                List<ElementId> ElevationIdList = FilEleColl.OfClass(typeof(Autodesk.Revit.DB.Level)).ToElementIds().ToList<ElementId>();

                Autodesk.Revit.DB.Element TgtEle;
                Autodesk.Revit.DB.Level level;
                double elevationValue;
                foreach (Autodesk.Revit.DB.ElementId eleId in ElevationIdList)
                {
                    TgtEle = doc.GetElement(eleId);
                    level = TgtEle as Autodesk.Revit.DB.Level;
                    // ProjectElevation is in Revit internal units (feet) and is converted to the
                    // document's length unit; for example, with millimetres, 10 ft becomes 3048.
                    elevationValue = UnitUtils.ConvertFromInternalUnits(level.ProjectElevation, doubleUnit);
                    // The label is the level name plus the elevation rounded to the display
                    // accuracy. The id is the level's element id string, which is what gets stored
                    // and matched on the next read.
                    crLevelList.Add(new clLevelType(level.Name + " (" + RoundTo(digit, elevationValue),
                                                level.Id.ToString(),
                        TextResources.GetTextItem(TextResources.ComboItems, "txt_Level")));
                }

                viewModel.ElevationBaseLevels = new ListCollectionView(crLevelList);
                // Grouping on GroupName makes the dropdown show the fixed entries and the levels
                // under separate headings.
                viewModel.ElevationBaseLevels.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));

                //前回終了時のレベル（と標高）
                var tmp = MLNewOptionBarStorage.GetMLOptionsBarData(doc);
                // The tuple gives the stored elevation (Item1), increment (Item2) and base level
                // id (Item3). The id is matched against clLevelType.Id, so a stored "" selects the
                // first fixed entry.
                string selectedBaseLevelId = tmp.Item3;
                var similarNameList = crLevelList.Where(x => x.Id == selectedBaseLevelId);

                if (similarNameList.Any())
                {
                    viewModel.SelectedElevationBase = similarNameList.First();
                }
                else
                {
                    if (crLevelList.Count > 0)
                    {
                        // 該当なし時：「選択しない」を選択
                        viewModel.SelectedElevationBase = crLevelList[0];
                    }
                }
                // These are assigned after the list and selection are set; ElevationInternal and
                // IncrementInternal are taken from storage as they are, with no unit conversion
                // here.
                viewModel.ElevationInternal = tmp.Item1;
                viewModel.IncrementInternal = tmp.Item2;
                ReadDataTransaction.Commit();
            }
            finally
            {
                ReadDataTransaction.Dispose();
            }
        }

        /// <summary>
        /// ViewModelの設定を保存する
        /// </summary>
        public static void Write(Document doc, IViewModel viewModel, bool isSetElevation)
        {
			// The flag must match the view model's runtime type. The `as` cast gives null for the
			// wrong type, and the overload then fails when it reads the view model's properties.
			if (isSetElevation)
			{
                WriteToStorage(doc, viewModel as SetElevationViewModel);
            }
            else
            {
                WriteToStorage(doc, viewModel as CheckElevationViewModel);
            }
        }

        /// <summary>
        /// Stores the text type name, the keep-readable flag and the base level id; each helper
        /// call runs on its own, so an earlier write stays if a later one fails.
        /// </summary>
        private static void WriteToStorage(Document doc, CheckElevationViewModel viewModel)
        {
            //以前使った線種
            WriteSelectedTextType(doc, viewModel.SelectedLineType.Name);

            //はなれ見えるオプション
            MLNewOptionBarStorage.StorageMLOptionsKeepReadable(doc, viewModel.KeepReadable, true);

            //基準レベル
            MLNewOptionBarStorage.StorageMLOptionsElevationBase(doc, viewModel.SelectedElevationBase.Id, true);
        }

        /// <summary>
        /// Stores the mark flag, text type name, elevation, increment, base level id and color, in
        /// that order. This is the counterpart of ReadSetElevation.
        /// </summary>
        private static void WriteToStorage(Document doc, SetElevationViewModel viewModel)
        {
            //チェックマーク作成on/off
            WriteUseCheckElevation(doc, viewModel.UseMark);

            //以前使った線種
            WriteSelectedTextType(doc, viewModel.SelectedLineType.Name);

            //図高
            MLNewOptionBarStorage.StorageMLOptionsElevation(doc, viewModel.ElevationInternal, true);
            MLNewOptionBarStorage.StorageMLOptionsIncrement(doc, viewModel.IncrementInternal, true);

            //基準レベル
            MLNewOptionBarStorage.StorageMLOptionsElevationBase(doc, viewModel.SelectedElevationBase.Id, true);

            //Revoit色
            System.Drawing.Color col = System.Drawing.Color.FromArgb((int)viewModel.RevitColor.Red,
                                                (int)viewModel.RevitColor.Green,
                                                (int)viewModel.RevitColor.Blue);

            // The Revit color is packed with alpha 255 into the same ARGB decimal string that
            // ReadSetElevation parses; for example, pure red (255, 0, 0) is stored as "-65536".
            WriteColor(doc, col.ToArgb().ToString());
        }

        /// <summary>
        /// 資料を読み込みViewModelに適用する
        /// </summary>
        public static void ReadCheckElevation(Document doc, CheckElevationViewModel viewModel)
        {
            // Follows the same steps as ReadSetElevation, except that the base level id comes from
            // its own getter and KeepReadable is read instead of color, mark, elevation and
            // increment.
            Transaction ReadDataTransaction = new Transaction(doc);
            try
            {
                ReadDataTransaction.Start("LoadDataStart");
                ClDataStorage ClData = new ClDataStorage(doc);

                // コンボボックスのリスト
                List<clLineType> lineTypeList = new FilteredElementCollector(doc)
                    .OfClass(typeof(TextNoteType))
                    .WhereElementIsElementType()
                    .Cast<TextNoteType>()
                    .ToList()
                    .Select(x => new clLineType(x.Name, x.Id.ToString()))
                    .ToList();
                viewModel.LineTypeList = lineTypeList;

                //以前使った線種
                string selectedLineName = ClData.ReadField(MLNewOptionsBarStorageKeys.KeyRevitTextType, string.Empty);
                var similarLineType = lineTypeList.Where(x => x.Name == selectedLineName);


                if (similarLineType.Any())
                {
                    viewModel.SelectedLineType = similarLineType.First();
                }
                else
                {
                    if (lineTypeList.Count > 0)
                    {
                        viewModel.SelectedLineType = lineTypeList[0];
                    }
                }

                ForgeTypeId doubleUnit = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();
                double digit = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).Accuracy;

                //レベルドロップダウン作成
                List<clLevelType> crLevelList = new List<clLevelType>();
                crLevelList.Add(new clLevelType(
                                                TextResources.GetTextItem(TextResources.ComboItems, "txt_NoDesignation"),
                                                "",
                                        TextResources.GetTextItem(TextResources.ComboItems, "txt_Recommend")));
                crLevelList.Add(new clLevelType(
                                                TextResources.GetTextItem(TextResources.ComboItems, "txt_ProjectBasePoint"),
                                                "Elevation",
                                        TextResources.GetTextItem(TextResources.ComboItems, "txt_Recommend")));
                crLevelList.Add(new clLevelType(
                                            TextResources.GetTextItem(TextResources.ComboItems, "txt_SurveyPoint"),
                                            "Survey",
                                        TextResources.GetTextItem(TextResources.ComboItems, "txt_Recommend")));
                FilteredElementCollector FilEleColl = new FilteredElementCollector(doc);
                List<ElementId> ElevationIdList = FilEleColl.OfClass(typeof(Autodesk.Revit.DB.Level)).ToElementIds().ToList<ElementId>();

                Autodesk.Revit.DB.Element TgtEle;
                Autodesk.Revit.DB.Level level;
                double elevationValue;
                foreach (Autodesk.Revit.DB.ElementId eleId in ElevationIdList)
                {
                    TgtEle = doc.GetElement(eleId);
                    level = TgtEle as Autodesk.Revit.DB.Level;
                    elevationValue = UnitUtils.ConvertFromInternalUnits(level.ProjectElevation, doubleUnit);
                    crLevelList.Add(new clLevelType(level.Name + " (" + RoundTo(digit, elevationValue),
                                                level.Id.ToString(),
                        TextResources.GetTextItem(TextResources.ComboItems, "txt_Level")));
                }

                viewModel.ElevationBaseLevels = new ListCollectionView(crLevelList);
                viewModel.ElevationBaseLevels.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));

                //以前使った基準レベル
                string selectedBaseLevelId = MLNewOptionBarStorage.GetMLOptionsBaseLevelId(doc);
                // Matched against clLevelType.Id; with no match, the first fixed entry is chosen.
                var similarNameList = crLevelList.Where(x => x.Id == selectedBaseLevelId);

                if (similarNameList.Any())
                {
                    viewModel.SelectedElevationBase = similarNameList.First();
                }
                else
                {
                    if (crLevelList.Count > 0)
                    {
                        // 該当なし時：「選択しない」を選択
                        viewModel.SelectedElevationBase = crLevelList[0];
                    }
                }

                //はなれ見えるオプション
                viewModel.KeepReadable = MLNewOptionBarStorage.GetMLOptionsBarKeepReadable(doc);

                // Nothing is written during this read; the commit ends the transaction opened for
                // the storage access.
                ReadDataTransaction.Commit();
            }
            finally
            {
                ReadDataTransaction.Dispose();
            }
        }

        /// <summary>
        /// 色ラベルの色を保存
        /// </summary>
        public static void WriteColor(Document doc, string sColor)
        {
            try
            {
                // Each Write helper opens, writes and commits its own transaction. Any exception
                // is caught and not rethrown, so the caller gets no sign that the value was not
                // stored.
                Transaction objTransactionAction = new Transaction(doc, "WriteColor");
                objTransactionAction.Start();
                ClDataStorage ClData = new ClDataStorage(doc);
                ClData.WriteField(MLNewOptionsBarStorageKeys.KeyRevitColor, sColor);
                objTransactionAction.Commit();
            }
            catch (Exception x)
            {
                x.Message.ToString();
            }
        }

        /// <summary>
        /// 使用した線種を保存
        /// </summary>
        public static void WriteSelectedTextType(Document doc, string selectedLineName)
        {
            try
            {
                Transaction objTransactionAction = new Transaction(doc, "WriteColor");
                objTransactionAction.Start();
                ClDataStorage ClData = new ClDataStorage(doc);
                // The type is stored by name, matching how the Read methods look it up.
                ClData.WriteField(MLNewOptionsBarStorageKeys.KeyRevitTextType, selectedLineName);
                objTransactionAction.Commit();
            }
            catch (Exception x)
            {
                x.Message.ToString();
            }
        }

        /// <summary>
        /// チェックマーク作成onoff 保存
        /// </summary>
        public static void WriteUseCheckElevation(Document doc, bool UseMark)
        {
            try
            {
                Transaction objTransactionAction = new Transaction(doc, "WriteColor");
                objTransactionAction.Start();
                ClDataStorage ClData = new ClDataStorage(doc);
                // Stored as a bool under KeyUseMark, which ReadSetElevation reads back with false
                // as default.
                ClData.WriteBoolField(MLNewOptionsBarStorageKeys.KeyUseMark, UseMark);
                objTransactionAction.Commit();
            }
            catch (Exception x)
            {
                x.Message.ToString();
            }
        }

        /// <summary>
        /// Fills the view model from the text notes being modified, not from stored settings. Mixed
        /// values in the selection show as a blank entry, and for KeepReadable as null.
        /// </summary>
        public static void ReadModifyCheckElevation(Document doc, ModifyCheckElevationViewModel viewModel, List<TextNote> selectedTextNoteList)
        {
            // Initialize stays true while the properties below are assigned and is cleared on the
            // last line.
            viewModel.Initialize = true;

            viewModel.SelectedTextNotes = selectedTextNoteList.Select(x => x.Text).ToList();

            // コンボボックスのリスト
            List<clLineType> lineTypeList = new FilteredElementCollector(doc)
                .OfClass(typeof(TextNoteType))
                .WhereElementIsElementType()
                .Cast<TextNoteType>()
                .ToList()
                .Select(x => new clLineType(x.Name, x.Id.ToString()))
                .ToList();
            viewModel.LineTypeList = lineTypeList;
            string textTypeName = string.Empty;

            //以前使った線種
            if (selectedTextNoteList.All(x => x.TextNoteType.Name == selectedTextNoteList[0].TextNoteType.Name))
            {
                // The list must be non-empty: for an empty list, All returns true and this index
                // throws.
                textTypeName = selectedTextNoteList[0].TextNoteType.Name;
            }

            // Any selected note type name counts as found here; a name missing from the list falls
            // back to the first type.
            if (textTypeName != string.Empty)
            {
                var similarLineType = lineTypeList.Where(x => x.Name == textTypeName);
                if (similarLineType.Any())
                {
                    viewModel.SelectedLineType = similarLineType.First();
                }
                else
                {
                    if (lineTypeList.Count > 0)
                    {
                        viewModel.SelectedLineType = lineTypeList[0];
                    }
                }
            }
            else
            {
                // 該当なしの場合
                viewModel.LineTypeList.Insert(0, new clLineType(textTypeName, ElementId.InvalidElementId.ToString()));
                // When the notes use different types, an entry with an empty name and the invalid
                // element id string is put first and selected, so the dropdown shows no single
                // type.
                viewModel.SelectedLineType = viewModel.LineTypeList[0];
            }

            ForgeTypeId doubleUnit = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();
            double digit = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).Accuracy;

            //レベルドロップダウン作成
            List<clLevelType> crLevelList = new List<clLevelType>();
            crLevelList.Add(new clLevelType(
                                            TextResources.GetTextItem(TextResources.ComboItems, "txt_NoDesignation"),
                                            "",
                                    TextResources.GetTextItem(TextResources.ComboItems, "txt_Recommend")));
            crLevelList.Add(new clLevelType(
                                            TextResources.GetTextItem(TextResources.ComboItems, "txt_ProjectBasePoint"),
                                            "Elevation",
                                    TextResources.GetTextItem(TextResources.ComboItems, "txt_Recommend")));
            crLevelList.Add(new clLevelType(
                                        TextResources.GetTextItem(TextResources.ComboItems, "txt_SurveyPoint"),
                                        "Survey",
                                    TextResources.GetTextItem(TextResources.ComboItems, "txt_Recommend")));

            FilteredElementCollector FilEleColl = new FilteredElementCollector(doc);
            List<ElementId> ElevationIdList = FilEleColl.OfClass(typeof(Autodesk.Revit.DB.Level)).ToElementIds().ToList<ElementId>();

            Autodesk.Revit.DB.Element TgtEle;
            Autodesk.Revit.DB.Level level;
            double elevationValue;
            foreach (Autodesk.Revit.DB.ElementId eleId in ElevationIdList)
            {
                TgtEle = doc.GetElement(eleId);
                level = TgtEle as Autodesk.Revit.DB.Level;
                elevationValue = UnitUtils.ConvertFromInternalUnits(level.ProjectElevation, doubleUnit);
                crLevelList.Add(new clLevelType(level.Name + " (" + RoundTo(digit, elevationValue),
                                            level.Id.ToString(),
                    TextResources.GetTextItem(TextResources.ComboItems, "txt_Level")));
            }

            viewModel.ElevationBaseLevels = new ListCollectionView(crLevelList);
            viewModel.ElevationBaseLevels.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));

            //以前使った基準レベル
            string selectedBaseLevelId = string.Empty;

            // The base level is read only when every entry is the same element, which in practice
            // means a single selected note.
            if (selectedTextNoteList.All(x => x.Id == selectedTextNoteList[0].Id))
            {
                // The id is read back from the note itself and matched against clLevelType.Id like
                // a stored id.
                selectedBaseLevelId = RevitIsogypsumElevationTextNoteStorage.GetElevationBaseIdFromTextNote(selectedTextNoteList[0]);
            }

            if (selectedBaseLevelId != string.Empty)
            {
                var similarNameList = crLevelList.Where(x => x.Id == selectedBaseLevelId);
                if (similarNameList.Any())
                {
                    viewModel.SelectedElevationBase = similarNameList.First();
                }
                else
                {
                    if (crLevelList.Count > 0)
                    {
                        viewModel.SelectedElevationBase = crLevelList[0];
                    }
                }
            }
            else
            {
                // 該当なしの場合
                crLevelList.Insert(0, new clLevelType(selectedBaseLevelId, string.Empty, string.Empty));
                // A new ListCollectionView with its grouping is built after the insert, so the
                // view includes the blank first entry that is then selected.
                viewModel.ElevationBaseLevels = new ListCollectionView(crLevelList);
                viewModel.ElevationBaseLevels.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
                viewModel.SelectedElevationBase = crLevelList[0];
            }

            //はなれ見えるオプション
            bool? keepReadable = null;
            if (selectedTextNoteList.All(x => x.Id == selectedTextNoteList[0].Id))
            {
                // For one note this is its rotated-text-readable flag; otherwise null marks the
                // value as mixed.
                keepReadable = selectedTextNoteList[0].KeepRotatedTextReadable;
            }
            viewModel.KeepReadable = keepReadable;

            // Cleared only after every property has been set.
            viewModel.Initialize = false;
        }

        /// <summary>
        /// Rounds num to the nearest multiple of digit; for example, digit 0.5 and num 1234.37 give
        /// 2468.74 steps, rounded to 2469, so 1234.5. Math.Round rounds midpoints to even, so 2.5
        /// steps become 2.
        /// </summary>
        private static double RoundTo(double digit, double num)
        {
            double result = Math.Round(num / digit, 0) * digit;
            return result;
        }
    }
}
