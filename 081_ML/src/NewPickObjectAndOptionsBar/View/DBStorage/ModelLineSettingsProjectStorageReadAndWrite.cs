/*
 * Loads and saves the option-bar settings for the set-elevation and check-elevation tools, moving
 * values between the project's stored fields and the WPF view models. Each Read method builds two
 * lists from the document: the text note types and a grouped list of base entries and levels. It
 * then selects the stored entry, or falls back to the first one. The Write paths store the current
 * choices back, with each helper using its own transaction. Both modes share the stored text type
 * name (kLineStyle) and write the base id through StorageMLOptionsElevationBase.
 * ReadModifyCheckElevation fills the same lists from text notes that are already placed, not from
 * storage.
 */
using Autodesk.Revit.DB;
using MultiLanguage;
using ML.Entities.IsogypsumNotes;
using ML.NewPickObjectAndOptionsBar.View.Entities;
using ML.NewPickObjectAndOptionsBar.View.ViewModels;
using Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using ML.NewPickObjectAndOptionsBar.StorageUtils;

namespace ML.NewPickObjectAndOptionsBar.View.DBStorage
{
    /// <summary>
    /// Stateless: every method receives the Document and creates its own ClDataStorage, so nothing
    /// is cached between calls.
    /// </summary>
    public static class ModelLineSettingsProjectStorageReadAndWrite
    {
        /// <summary>
        /// 根据不同的ViewModel写数据
        /// </summary>
        /// <param name="doc">当前活动文档</param>
        /// <param name="viewModel">viewModel</param>
        /// <param name="isSetElevation">判断是不是SetElevation</param>
        public static void Write(Document doc, IViewModel viewModel, bool isSetElevation)
        {
            // The flag must match the view model's real type, because `as` yields null on a
            // mismatch and both write helpers read its properties straight away.
            if (isSetElevation)
            {
                WriteSetElevation(doc, viewModel as SetElevationViewModel);
            }
            else
            {
                WriteCheckElevation(doc, viewModel as CheckElevationViewModel);
            }
        }
        /// <summary>
        /// 读取点高程SetElevation相应数据并赋值给viewModel
        /// </summary>
        /// <param name="doc">当前活动文档</param>
        /// <param name="viewModel">viewModel</param>
        public static void ReadSetElevation(Document doc, SetElevationViewModel viewModel)
        {

            // All reads run inside one transaction that is committed only after every view model
            // property is set. If an exception skips Commit, disposing the open transaction rolls
            // it back.
            using (Transaction tx = new Transaction(doc))
            {
                tx.Start("readingOption");

                ClDataStorage ocStorage = new ClDataStorage(doc);
                // The colour is kept as the decimal string of a 32-bit ARGB value, and black's
                // ARGB string (-16777216, which reads back as R=G=B=0) is passed as the fallback.
                // A stored string that is not a number makes Convert.ToInt32 throw.
                string colorString = ocStorage.ReadField(StorageRelated.kRedGreenBlue, System.Drawing.Color.Black.ToArgb().ToString());
                var color = System.Drawing.Color.FromArgb(Convert.ToInt32(colorString));
                // Only R, G and B carry over to the Revit colour; the alpha byte is dropped.
                viewModel.RevitColor = new Color(color.R, color.G, color.B);

                //读取标注类型
                List<clLineType> lineTypes = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType))
                .WhereElementIsElementType().Cast<TextNoteType>().ToList().Select(item => new clLineType(item.Name, item.Id.ToString())).ToList();
                viewModel.LineTypeList = lineTypes;

                // The stored type is matched by name, not by element id, so a renamed type is not
                // found. With no match the first type is taken, and if the document has no text
                // note types SelectedLineType keeps its previous value.
                var sLineTypeName = ocStorage.ReadField(StorageRelated.kLineStyle, string.Empty);
                var exitSLineType = lineTypes.Where(item => item.Name == sLineTypeName);
                if (exitSLineType.Any())
                {
                    viewModel.SelectedLineType = exitSLineType.First();
                }
                else if (lineTypes.Count > 0)
                {
                    viewModel.SelectedLineType = lineTypes[0];
                }

                viewModel.UseMark = ocStorage.ReadBoolField(StorageRelated.kUseMark, false);

                // The unit and the rounding step both come from the project's length format, so
                // level labels show elevations the way the project displays lengths.
                var forgeTypeId = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();

                var accuracy = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).Accuracy;

                //设置基点/楼层名下拉菜单
                var baseLevels = new List<clLevelType>();
                // Three fixed base entries come first. They are keyed by StorageRelated constants
                // instead of element ids and all sit in the baseLevelType group.
                baseLevels.Add(new clLevelType(Lang.Get("sTstorey1"), StorageRelated.absolute, Lang.Get("baseLevelType")));
                baseLevels.Add(new clLevelType(Lang.Get("sTstorey2"), StorageRelated.sharedCoordinateSystem, Lang.Get("baseLevelType")));
                baseLevels.Add(new clLevelType(Lang.Get("sTstorey3"), StorageRelated.internalOrigin, Lang.Get("baseLevelType")));
                var collector = new FilteredElementCollector(doc);
                var ids = collector.OfClass(typeof(Level)).ToElementIds().ToList();
                foreach (var id in ids)
                {
                    Autodesk.Revit.DB.Element element = doc.GetElement(id);
                    if (element is Autodesk.Revit.DB.Level level)
                    {
                        // ProjectElevation is in internal units and is converted to the display
                        // unit, then rounded. For example, with accuracy 0.01 a converted 3.14159
                        // gives 314.159, then 314, then 3.14, so a level named L1 is labelled
                        // "L1-3.14".
                        double elevationCustom = UnitUtils.ConvertFromInternalUnits(level.ProjectElevation, forgeTypeId);
                        baseLevels.Add(new clLevelType(element.Name + "-" + RoundToCustomAccuracy(accuracy, elevationCustom), element.Id.ToString(), Lang.Get("levelType")));
                    }
                }

                // Grouping on the GroupName property splits the drop-down into the fixed-base
                // group and the level group.
                viewModel.ElevationBaseLevels = new System.Windows.Data.ListCollectionView(baseLevels);
                viewModel.ElevationBaseLevels.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("GroupName"));

                // The tuple's Item3 is compared with each entry's Id string, while Item1 and Item2
                // fill the elevation and increment fields.
                var data = MLNewOptionBarStorage.GetMLOptionsBarData(doc);

                var exitBaseLevels = baseLevels.Where(item => item.Id == data.Item3);
                if (exitBaseLevels.Any())
                {
                    viewModel.SelectedElevationBase = exitBaseLevels.First();
                }
                else if (baseLevels.Count > 0)
                {
                    viewModel.SelectedElevationBase = baseLevels[0];
                }

                viewModel.ElevationInternal = data.Item1;
                viewModel.IncrementInternal = data.Item2;
                tx.Commit();
            }
        }
        /// <summary>
        /// 将SetElevation的参数写到DB
        /// </summary>
        /// <param name="doc">当前活动文档</param>
        /// <param name="e">SetElevationViewModel</param>
        private static void WriteSetElevation(Document doc, SetElevationViewModel e)
        {
            // Each helper opens and commits a separate transaction, so a failure part way leaves
            // the earlier values already stored. SelectedLineType and SelectedElevationBase must
            // be non-null here.
            WriteUseCheckElevation(doc, e.UseMark);
            WriteSelectedTextType(doc, e.SelectedLineType.Name);
            MLNewOptionBarStorage.StorageMLOptionsElevation(doc, e.ElevationInternal, true);
            MLNewOptionBarStorage.StorageMLOptionsIncrement(doc, e.IncrementInternal, true);
            MLNewOptionBarStorage.StorageMLOptionsElevationBase(doc, e.SelectedElevationBase.Id, true);
            // FromArgb(r, g, b) sets alpha to 255, so the string written has the same form
            // ReadSetElevation parses back.
            var color = System.Drawing.Color.FromArgb(e.RevitColor.Red, e.RevitColor.Green, e.RevitColor.Blue);
            WriteColor(doc, color.ToArgb().ToString());
        }
        /// <summary>
        /// 将CheckElevation的参数写到DB
        /// </summary>
        /// <param name="doc">当前活动文档</param>
        /// <param name="e">CheckElevationViewModel</param>
        private static void WriteCheckElevation(Document doc, CheckElevationViewModel e)
        {
            // Only the type name, the keep-readable flag and the base id are stored here. The
            // colour and UseMark fields keep whatever set-elevation mode last wrote.
            WriteSelectedTextType(doc, e.SelectedLineType.Name);
            MLNewOptionBarStorage.StorageMLOptionsKeepReadable(doc, e.KeepReadable, true);
            MLNewOptionBarStorage.StorageMLOptionsElevationBase(doc, e.SelectedElevationBase.Id, true);
        }

        /// <summary>
        /// 读取CheckElevation的参数
        /// </summary>
        /// <param name="doc">当前活动文档</param>
        /// <param name="viewModel">viewModel</param>
        public static void ReadCheckElevation(Document doc, CheckElevationViewModel viewModel)
        {
            // Same flow as ReadSetElevation without colour and UseMark. The base id and
            // keep-readable flag come from their own MLNewOptionBarStorage getters instead of the
            // tuple.
            using (Transaction tx = new Transaction(doc))
            {
                tx.Start("readingOption");
                ClDataStorage ocStorage = new ClDataStorage(doc);
                //读取标注类型
                List<clLineType> lineTypes = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType))
                .WhereElementIsElementType().Cast<TextNoteType>().ToList().Select(item => new clLineType(item.Name, item.Id.ToString())).ToList();
                viewModel.LineTypeList = lineTypes;

                var sLineTypeName = ocStorage.ReadField(StorageRelated.kLineStyle, string.Empty);
                var exitSLineType = lineTypes.Where(item => item.Name == sLineTypeName);
                if (exitSLineType.Any())
                {
                    viewModel.SelectedLineType = exitSLineType.First();
                }
                else if (lineTypes.Count > 0)
                {
                    viewModel.SelectedLineType = lineTypes[0];
                }

                var forgeTypeId = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();

                var accuracy = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).Accuracy;

                //设置基点/楼层名下拉菜单
                var baseLevels = new List<clLevelType>();
                baseLevels.Add(new clLevelType(Lang.Get("sTstorey1"), StorageRelated.absolute, Lang.Get("baseLevelType")));
                baseLevels.Add(new clLevelType(Lang.Get("sTstorey2"), StorageRelated.sharedCoordinateSystem, Lang.Get("baseLevelType")));
                baseLevels.Add(new clLevelType(Lang.Get("sTstorey3"), StorageRelated.internalOrigin, Lang.Get("baseLevelType")));
                var collector = new FilteredElementCollector(doc);
                var ids = collector.OfClass(typeof(Level)).ToElementIds().ToList();
                foreach (var id in ids)
                {
                    Autodesk.Revit.DB.Element element = doc.GetElement(id);
                    if (element is Autodesk.Revit.DB.Level level)
                    {
                        double elevationCustom = UnitUtils.ConvertFromInternalUnits(level.ProjectElevation, forgeTypeId);
                        baseLevels.Add(new clLevelType(element.Name + "-" + RoundToCustomAccuracy(accuracy, elevationCustom), element.Id.ToString(), Lang.Get("levelType")));
                    }
                }

                viewModel.ElevationBaseLevels = new System.Windows.Data.ListCollectionView(baseLevels);
                viewModel.ElevationBaseLevels.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("GroupName"));

                var selectedLevelId = MLNewOptionBarStorage.GetMLOptionsBaseLevelId(doc);
                var exitBaseLevels = baseLevels.Where(item => item.Id == selectedLevelId);
                if (exitBaseLevels.Any())
                {
                    viewModel.SelectedElevationBase = exitBaseLevels.First();
                }
                else if (baseLevels.Count > 0)
                {
                    viewModel.SelectedElevationBase = baseLevels[0];
                }

                viewModel.KeepReadable = MLNewOptionBarStorage.GetMLOptionsBarKeepReadable(doc);

                tx.Commit();
            }
        }
        /// <summary>
        /// 修改储存的颜色
        /// </summary>
        /// <param name="doc">当前活动文档</param>
        /// <param name="sColor">需要储存的颜色</param>
        public static void WriteColor(Document doc, string sColor)
        {
            // Any exception is caught and discarded, so the caller gets no signal whether the
            // colour was stored. The Message call has no effect.
            try
            {
                Transaction TWAlignG = new Transaction(doc, "modifyTrans");
                TWAlignG.Start();

                var sOCStorage = new ClDataStorage(doc);
                sOCStorage.WriteField(StorageRelated.kRedGreenBlue, sColor);

                TWAlignG.Commit();
            }
            catch (Exception e)
            {
                e.Message.ToString();
                return;
            }
        }
        /// <summary>
        /// 写标注类型
        /// </summary>
        /// <param name="doc">当前活动文档</param>
        /// <param name="selectedLineName">选择的标注类型</param>
        public static void WriteSelectedTextType(Document doc, string selectedLineName)
        {
            // As with WriteColor, failures are swallowed. The name stored here is what both Read
            // methods later match against TextNoteType names.
            try
            {
                Transaction TWAlignG = new Transaction(doc, "modifyTrans");
                TWAlignG.Start();
                var sOCStorage = new ClDataStorage(doc);
                sOCStorage.WriteField(StorageRelated.kLineStyle, selectedLineName);

                TWAlignG.Commit();
            }
            catch (Exception e)
            {
                e.Message.ToString();
                return;
            }
        }
        /// <summary>
        /// 修改选项栏下拉菜单参数
        /// </summary>
        /// <param name="doc">当前活动文档</param>
        /// <param name="UseMark">是否启用标项功能</param>
        public static void WriteUseCheckElevation(Document doc, bool UseMark)
        {
            // As with WriteColor, failures are swallowed. The value is read back by
            // ReadSetElevation with false as its fallback.
            try
            {
                Transaction TWAlignG = new Transaction(doc, "modifyTrans");
                TWAlignG.Start();
                var ocStorage = new ClDataStorage(doc);
                ocStorage.WriteBoolField(StorageRelated.kUseMark, UseMark);

                TWAlignG.Commit();
            }
            catch (Exception e)
            {
                e.Message.ToString();
                return;
            }
        }
        /// <summary>
        /// Snaps b to the nearest multiple of step a. Math.Round defaults to round-half-to-even, so
        /// with a = 1 a value of 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        private static double RoundToCustomAccuracy(double a, double b)
        {
            double roundedValue = Math.Round(b / a, 0) * a;
            return roundedValue;
        }

        /// <summary>
        /// 读取所选文字注释的参数并赋值给viewModel
        /// </summary>
        public static void ReadModifyCheckElevation(Document doc, ModifyCheckElevationViewModel viewModel, List<TextNote> selectedTextNoteList)
        {
            // Initialize stays true while the view model is being filled and is reset at the end.
            // If an exception escapes part way, it is left true.
            viewModel.Initialize = true;

            viewModel.SelectedTextNotes = selectedTextNoteList.Select(x => x.Text).ToList();

            //读取标注类型
            List<clLineType> lineTypes = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType))
                .WhereElementIsElementType().Cast<TextNoteType>().ToList().Select(item => new clLineType(item.Name, item.Id.ToString())).ToList();
            viewModel.LineTypeList = lineTypes;

            var oldLineType = string.Empty;

            // All returns true for an empty list, so the list must hold at least one note or the
            // [0] index below throws. Only the first note's type is read; the types of the other
            // notes are not compared.
            var isOneLineTextNote = selectedTextNoteList.All(item => item.HasLeader == false);
            if (isOneLineTextNote)
            {
                oldLineType = selectedTextNoteList[0].TextNoteType.Name;
            }


            // An empty name means at least one selected note has a leader. In that case a blank
            // entry carrying the invalid element id string is put at the head of the list and
            // selected, so no real type is shown.
            if (oldLineType != string.Empty)
            {
                var exitoldLineType = lineTypes.Where(item => item.Name == oldLineType);
                if (exitoldLineType.Any())
                {
                    viewModel.SelectedLineType = exitoldLineType.First();
                }
                else if (lineTypes.Count > 0)
                {
                    viewModel.SelectedLineType = lineTypes[0];
                }
            }
            else
            {
                viewModel.LineTypeList.Insert(0, new clLineType(oldLineType, ElementId.InvalidElementId.ToString()));
                viewModel.SelectedLineType = viewModel.LineTypeList[0];
            }

            var forgeTypeId = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();

            var accuracy = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).Accuracy;

            //设置基点/楼层名下拉菜单
            var baseLevels = new List<clLevelType>();
            baseLevels.Add(new clLevelType(Lang.Get("sTstorey1"), StorageRelated.absolute, Lang.Get("baseLevelType")));
            baseLevels.Add(new clLevelType(Lang.Get("sTstorey2"), StorageRelated.sharedCoordinateSystem, Lang.Get("baseLevelType")));
            baseLevels.Add(new clLevelType(Lang.Get("sTstorey3"), StorageRelated.internalOrigin, Lang.Get("baseLevelType")));
            var collector = new FilteredElementCollector(doc);
            var ids = collector.OfClass(typeof(Level)).ToElementIds().ToList();
            foreach (var id in ids)
            {
                Autodesk.Revit.DB.Element element = doc.GetElement(id);
                if (element is Autodesk.Revit.DB.Level level)
                {
                    double elevationCustom = UnitUtils.ConvertFromInternalUnits(level.ProjectElevation, forgeTypeId);
                    baseLevels.Add(new clLevelType(element.Name + "-" + RoundToCustomAccuracy(accuracy, elevationCustom), element.Id.ToString(), Lang.Get("levelType")));
                }
            }

            viewModel.ElevationBaseLevels = new System.Windows.Data.ListCollectionView(baseLevels);
            viewModel.ElevationBaseLevels.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("GroupName"));

            var oldSelectedLeveLId = string.Empty;

            // The base id is read from the first note only when no note has a leader, the
            // same test as the type check above.
            var isOneLineTextNote2 = selectedTextNoteList.All(item => item.HasLeader == false);
            if (isOneLineTextNote2)
            {
                oldSelectedLeveLId = RevitIsogypsumElevationTextNoteStorage.GetElevationBaseIdFromTextNote(selectedTextNoteList[0]);
            }


            // An empty id, from a note with a leader or a first note with no stored base id, leads
            // to a blank entry with no group being inserted and selected.
            if (oldSelectedLeveLId != string.Empty)
            {
                var exitBaseLevels = baseLevels.Where(item => item.Id == oldSelectedLeveLId);
                if (exitBaseLevels.Any())
                {
                    viewModel.SelectedElevationBase = exitBaseLevels.First();
                }
                else if (baseLevels.Count > 0)
                {
                    viewModel.SelectedElevationBase = baseLevels[0];
                }
            }
            else
            {
                // The insert comes after the view was built, and a ListCollectionView over a plain
                // List does not see later inserts, hence the rebuild below.
                baseLevels.Insert(0, new clLevelType(oldSelectedLeveLId, string.Empty, string.Empty));
                //重新绑定ListView数据
                viewModel.ElevationBaseLevels = new System.Windows.Data.ListCollectionView(baseLevels);
                viewModel.ElevationBaseLevels.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("GroupName"));
                viewModel.SelectedElevationBase = baseLevels[0];
            }

            var isOneLineTextNote3 = selectedTextNoteList.All(item => item.HasLeader == false);
            // KeepReadable is nullable. Null stands for a selection with leaders; otherwise the
            // first note's value stands for all of them.
            if (isOneLineTextNote3)
            {
                viewModel.KeepReadable = selectedTextNoteList[0].KeepRotatedTextReadable;
            }
            else
            {
                viewModel.KeepReadable = null;
            }
            viewModel.Initialize = false;
        }
    }
}
