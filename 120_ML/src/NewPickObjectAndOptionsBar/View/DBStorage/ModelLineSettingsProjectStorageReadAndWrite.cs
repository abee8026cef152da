/*
 * Fills the set- and check-elevation view models and saves them back, using project storage, the
 * document's text note types and levels, and, when editing, the selected text notes. Each Read
 * method runs inside one transaction. It reads stored fields through Storage.ClDataStorage and
 * MLNewOptionBarStorage, builds the line-type list and the grouped base-level list, and then picks
 * the saved entries, falling back to the first entry. Write uses a flag to choose the matching
 * writer, which stores each value separately. ReadModifyCheckElevation takes line type, base and
 * readability from the selected notes and shows a blank entry when the notes differ.
 */
using Autodesk.Revit.DB;
using ML.Entities.IsogypsumNotes;
using ML.NewPickObjectAndOptionsBar.View.Entities;
using ML.NewPickObjectAndOptionsBar.View.ViewModels;
using IXROREL.NewPickObjectAndOptionsBar.StorageUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace ML.NewPickObjectAndOptionsBar.View.DBStorage
{
    public static partial class ModelLineSettingsProjectStorageReadAndWrite
    {
        /// <summary>
        /// Everything is read inside one transaction that is committed at the end. If anything
        /// throws first, the using block disposes the uncommitted transaction, which Revit rolls
        /// back.
        /// </summary>
        public static void ReadSetElevation(Document doc, SetElevationViewModel viewModel)
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Read Project Settings");
                Storage.ClDataStorage storage = new Storage.ClDataStorage(doc);
                // Color is kept as the decimal text of a 32-bit ARGB integer, and Black's value
                // (-16777216, 0xFF000000) is passed as the second argument. Convert.ToInt32 throws
                // FormatException on non-numeric text, and nothing here catches it.
                string color = storage.ReadField(storageField_color, System.Drawing.Color.Black.ToArgb().ToString());
                System.Drawing.Color c = System.Drawing.Color.FromArgb(Convert.ToInt32(color));
                // Revit's Color has no alpha, so only R, G and B survive; for example, a stored
                // "-65536" gives 255, 0, 0.
                viewModel.RevitColor = new Autodesk.Revit.DB.Color(c.R, c.G, c.B);
                List<clLineType> lineTypes = GetLineTypes(doc);
                viewModel.LineTypeList = lineTypes;
                string savedLineType = storage.ReadField(storageField_selectedLineName, string.Empty);
                // Matches by type name, not id. When no name matches, the first type in collector
                // order is used; if the document has no text note types at all, SelectedLineType
                // is left as it was.
                var savedType = lineTypes.Where(t => t.Name == savedLineType);
                if (savedType.Any())
                {
                    viewModel.SelectedLineType = savedType.First();
                }
                else if (lineTypes.Count > 0)
                {
                    viewModel.SelectedLineType = lineTypes[0];
                }
                viewModel.UseMark = storage.ReadBoolField(storageField_UseCheckElevation, false);
                // The length format options supply both the display unit and the rounding step
                // used in every level label below.
                var formatOptions = doc.GetUnits().GetFormatOptions(SpecTypeId.Length);
                ForgeTypeId units = formatOptions.GetUnitTypeId();
                double accuracy = formatOptions.Accuracy;
                // The three fixed entries always come first, in the objects group, so the list is
                // never empty and index 0 is the model entry.
                var baseLevelsList = new List<clLevelType>();
                    baseLevelsList.Add(new clLevelType(Storage.clStorage.modelName, Storage.clStorage.modelId,
                        ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.objects));
                    baseLevelsList.Add(new clLevelType(Storage.clStorage.txtNoteName, Storage.clStorage.txtNoteId,
                        ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.objects));
                    baseLevelsList.Add(new clLevelType(Storage.clStorage.specificPointName, Storage.clStorage.specificPointId,
                        ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.objects));
                var baseLevelsListCollector = new FilteredElementCollector(doc);
                List<ElementId> allLevels = baseLevelsListCollector.OfClass(typeof(Level)).ToElementIds().ToList();
                foreach (ElementId levelId in allLevels)
                {
                    var element = doc.GetElement(levelId);
                    var level = element as Level;
                    // ProjectElevation is in Revit's internal feet and is converted to the
                    // project's length unit. For example, 10 ft shown in millimetres with accuracy
                    // 1 gives the label "Name | 3048". The Id is the level's ElementId text, which
                    // is what stored base ids are compared against.
                    double projectElevation = UnitUtils.ConvertFromInternalUnits(level.ProjectElevation, units);
                    baseLevelsList.Add(new clLevelType(
                        level.Name + " | " + RoundElevation(accuracy, projectElevation).ToString(),
                        level.Id.ToString(),
                        ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.levelsGroup
                    ));
                }
                // The view wraps the list and groups its rows by the item property named in
                // clStrings.GroupName, which separates the fixed entries from the levels.
                viewModel.ElevationBaseLevels = 
                    new ListCollectionView(baseLevelsList);
                viewModel.ElevationBaseLevels.GroupDescriptions.Add(
                    new PropertyGroupDescription(ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.GroupName));
                // As used below, Item1 is the elevation, Item2 the increment and Item3 the stored
                // base id.
                var savedValues = MLNewOptionBarStorage.GetMLOptionsBarData(doc);
                // An unknown base id falls back to entry 0. Because the list always holds the
                // three fixed entries, the Count check here cannot fail.
                var baseLevels = baseLevelsList.Where(t => t.Id == savedValues.Item3);
                if (baseLevels.Any())
                {
                    viewModel.SelectedElevationBase = baseLevels.First();
                }
                else if (baseLevelsList.Count > 0)
                {
                    viewModel.SelectedElevationBase = baseLevelsList[0];
                }
                viewModel.ElevationInternal = savedValues.Item1;
                viewModel.IncrementInternal = savedValues.Item2;
                transaction.Commit();
            }
        }
        /// <summary>
        /// isSetElevation must match the runtime type of viewModel. Otherwise the as cast yields
        /// null, and the chosen writer throws NullReferenceException at its first member access.
        /// </summary>
        public static void Write(Document doc, IViewModel viewModel, bool isSetElevation)
        {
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
        /// Stores the line type name, KeepReadable and the base id. SelectedLineType and
        /// SelectedElevationBase must be set before this is called.
        /// </summary>
        private static void WriteCheckElevation(Document doc, CheckElevationViewModel viewModel)
        {
            WriteSelectedTextType(doc, viewModel.SelectedLineType.Name);
            MLNewOptionBarStorage.StorageMLOptionsKeepReadable(doc, viewModel.KeepReadable, true);
            MLNewOptionBarStorage.StorageMLOptionsElevationBase(doc, viewModel.SelectedElevationBase.Id, true);
        }
        /// <summary>
        /// UseMark, line type and color each go through their own try-wrapped transaction, so a
        /// failure in one of those does not stop the others.
        /// </summary>
        private static void WriteSetElevation(Document doc, SetElevationViewModel viewModel)
        {
            WriteUseCheckElevation(doc, viewModel.UseMark);
            WriteSelectedTextType(doc, viewModel.SelectedLineType.Name);
            MLNewOptionBarStorage.StorageMLOptionsElevation(doc, viewModel.ElevationInternal, true);
            MLNewOptionBarStorage.StorageMLOptionsIncrement(doc, viewModel.IncrementInternal, true);
            MLNewOptionBarStorage.StorageMLOptionsElevationBase(doc, viewModel.SelectedElevationBase.Id, true);
            // FromArgb with three arguments sets alpha to 255, so the stored value is always
            // opaque. For example, 255, 0, 0 becomes "-65536", the same form ReadSetElevation
            // parses.
            System.Drawing.Color c = System.Drawing.Color.FromArgb(viewModel.RevitColor.Red, viewModel.RevitColor.Green, viewModel.RevitColor.Blue);
            WriteColor(doc, c.ToArgb().ToString());
        }
        /// <summary>
        /// Follows the same steps as ReadSetElevation but without color and UseMark: it reads line
        /// type, base and KeepReadable inside one transaction, which is rolled back if anything
        /// throws before Commit.
        /// </summary>
        public static void ReadCheckElevation(Document doc, CheckElevationViewModel viewModel)
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Read Project Settings");
                Storage.ClDataStorage storage = new Storage.ClDataStorage(doc);
                List<clLineType> lineTypes = GetLineTypes(doc);
                viewModel.LineTypeList = lineTypes;
                string savedLineType = storage.ReadField(storageField_selectedLineName, string.Empty);
                var savedType = lineTypes.Where(t => t.Name == savedLineType);
                if (savedType.Any())
                {
                    viewModel.SelectedLineType = savedType.First();
                }
                else if (lineTypes.Count > 0)
                {
                    viewModel.SelectedLineType = lineTypes[0];
                }
                ForgeTypeId units = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();
                double accuracy = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).Accuracy;
                var baseLevelsList = new List<clLevelType>();
                    baseLevelsList.Add(new clLevelType(Storage.clStorage.modelName, Storage.clStorage.modelId,
                        ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.objects));
                    baseLevelsList.Add(new clLevelType(Storage.clStorage.txtNoteName, Storage.clStorage.txtNoteId,
                        ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.objects));
                    baseLevelsList.Add(new clLevelType(Storage.clStorage.specificPointName, Storage.clStorage.specificPointId,
                        ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.objects));
                var baseLevelsListCollector = new FilteredElementCollector(doc);
                List<ElementId> allLevels = baseLevelsListCollector.OfClass(typeof(Level)).ToElementIds().ToList();
                foreach (ElementId levelId in allLevels)
                {
                    var element = doc.GetElement(levelId);
                    var level = element as Level;
                    double projectElevation = UnitUtils.ConvertFromInternalUnits(level.ProjectElevation, units);
                    baseLevelsList.Add(new clLevelType(
                        level.Name + " | " + RoundElevation(accuracy, projectElevation).ToString(),
                        level.Id.ToString(),
                       ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.levelsGroup
                    ));
                }
                viewModel.ElevationBaseLevels =
                    new ListCollectionView(baseLevelsList);
                viewModel.ElevationBaseLevels.GroupDescriptions.Add(
                    new PropertyGroupDescription(ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.GroupName));
                // Only the base id is read here; an unmatched id falls back to entry 0, the first
                // fixed entry.
                string savedLevel = MLNewOptionBarStorage.GetMLOptionsBaseLevelId(doc);
                var baseLevels = baseLevelsList.Where(t => t.Id == savedLevel);
                if (baseLevels.Any())
                {
                    viewModel.SelectedElevationBase = baseLevels.First();
                }
                else if (baseLevelsList.Count > 0)
                {
                    viewModel.SelectedElevationBase = baseLevelsList[0];
                }
                viewModel.KeepReadable = MLNewOptionBarStorage.GetMLOptionsBarKeepReadable(doc);
                transaction.Commit();
            }
        }
        /// <summary>
        /// Any exception, including one from Start or Commit, is caught and discarded, so callers
        /// get no sign that the write failed.
        /// </summary>
        public static void WriteColor(Document doc, string sColor)
        {
            try
            {
                var transaction = new Transaction(doc, "Write Storage Values");
                transaction.Start();
                var storage = new Storage.ClDataStorage(doc);
                storage.WriteField(storageField_color, sColor);
                transaction.Commit();
            }
            catch (Exception ex) { ex.Message.ToString(); } // Catch all exceptions to avoid crashing
        }
        /// <summary>
        /// Uses the same pattern as WriteColor. It stores the type name rather than the id, because
        /// the Read methods look the type up by name.
        /// </summary>
        public static void WriteSelectedTextType(Document doc, string selectedLineName)
        {
            try
            {
                var transaction = new Transaction(doc, "Write Storage Values");
                transaction.Start();
                var storage = new Storage.ClDataStorage(doc);
                storage.WriteField(storageField_selectedLineName, selectedLineName);
                transaction.Commit();
            }
            catch (Exception ex) { ex.Message.ToString(); } // Catch all exceptions to avoid crashing
        }
        /// <summary>
        /// Uses the same pattern and stores UseMark as a boolean field, which ReadSetElevation
        /// reads back with false as the second argument.
        /// </summary>
        public static void WriteUseCheckElevation(Document doc, bool UseMark)
        {
            try
            {
                var transaction = new Transaction(doc, "Write Storage Values");
                transaction.Start();
                var storage = new Storage.ClDataStorage(doc);
                storage.WriteBoolField(storageField_UseCheckElevation, UseMark);
                transaction.Commit();
            }
            catch (Exception ex) { ex.Message.ToString(); } // Catch all exceptions to avoid crashing
        }
        /// <summary>
        /// Fills the view model from the selected notes rather than from storage, and opens no
        /// transaction. The list must hold at least one note: All returns true on an empty list,
        /// and the [0] index that follows would then throw. Initialize is true only while the
        /// fields are being set.
        /// </summary>
        public static void ReadModifyCheckElevation(Document doc, ModifyCheckElevationViewModel viewModel,
            List<TextNote> selectedTextNoteList)
        {
            viewModel.Initialize = true;
            // The notes' UniqueId strings identify which notes are being edited.
            viewModel.SelectedTextNotes = selectedTextNoteList.Select(t => t.UniqueId).ToList();
            List<clLineType> lineTypes = GetLineTypes(doc);
            viewModel.LineTypeList = lineTypes;
            string savedLineType = string.Empty;
            // Compares each note's type name with the first note's; the name is kept only when
            // every note shares it.
            bool sameElevation = selectedTextNoteList.All(t => (t.TextNoteType as TextNoteType).Name ==
                (selectedTextNoteList[0].TextNoteType as TextNoteType).Name);
            if (sameElevation)
            {
                savedLineType = (selectedTextNoteList[0].TextNoteType as TextNoteType).Name;
            }
            if (savedLineType != string.Empty)
            {
                var savedType = lineTypes.Where(t => t.Name == savedLineType);
                if (savedType.Any())
                {
                    viewModel.SelectedLineType = savedType.First();
                }
                else if (lineTypes.Count > 0)
                {
                    viewModel.SelectedLineType = lineTypes[0];
                }
            }
            else
            {
                // This branch runs when the notes have mixed types. A blank entry with the invalid
                // element id is inserted at index 0 and selected, so no real type is shown.
                viewModel.LineTypeList.Insert(0, new clLineType(savedLineType, ElementId.InvalidElementId.ToString()));
                viewModel.SelectedLineType = viewModel.LineTypeList[0];
            }
            ForgeTypeId units = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();
            double accuracy = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).Accuracy;
            var baseLevelsList = new List<clLevelType>();
                baseLevelsList.Add(new clLevelType(Storage.clStorage.modelName, Storage.clStorage.modelId,
                    ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.objects));
                baseLevelsList.Add(new clLevelType(Storage.clStorage.txtNoteName, Storage.clStorage.txtNoteId,
                    ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.objects));
                baseLevelsList.Add(new clLevelType(Storage.clStorage.specificPointName, Storage.clStorage.specificPointId,
                    ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.objects));
            var baseLevelsListCollector = new FilteredElementCollector(doc);
            List<ElementId> allLevels = baseLevelsListCollector.OfClass(typeof(Level)).ToElementIds().ToList();
            foreach (ElementId levelId in allLevels)
            {
                var element = doc.GetElement(levelId);
                var level = element as Level;
                double projectElevation = UnitUtils.ConvertFromInternalUnits(level.ProjectElevation, units);
                baseLevelsList.Add(new clLevelType(
                    level.Name + " | " + RoundElevation(accuracy, projectElevation).ToString(),
                    level.Id.ToString(),
                    ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.levelsGroup
                ));
            }
            viewModel.ElevationBaseLevels =
                new ListCollectionView(baseLevelsList);
            viewModel.ElevationBaseLevels.GroupDescriptions.Add(
                new PropertyGroupDescription(ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.GroupName));
            string savedLevel = string.Empty;
            // Each note's base id is compared with the first note's, calling the getter twice per
            // note.
            bool sameBase = selectedTextNoteList.All(t =>
                RevitIsogypsumElevationTextNoteStorage.GetElevationBaseIdFromTextNote(t) ==
                RevitIsogypsumElevationTextNoteStorage.GetElevationBaseIdFromTextNote(selectedTextNoteList[0]));
            if (sameBase)
            {
                savedLevel = RevitIsogypsumElevationTextNoteStorage.GetElevationBaseIdFromTextNote(selectedTextNoteList[0]);
            }
            if (savedLevel != string.Empty)
            {
                var baseLevels = baseLevelsList.Where(t => t.Id == savedLevel);
                if (baseLevels.Any())
                {
                    viewModel.SelectedElevationBase = baseLevels.First();
                }
                else if (baseLevelsList.Count > 0)
                {
                    viewModel.SelectedElevationBase = baseLevelsList[0];
                }
            }
            else
            {
                // Mixed bases get a blank entry with an empty id and group at index 0. The view is
                // rebuilt and regrouped because a plain List raises no change notifications, so
                // the earlier view would not show the inserted row.
                baseLevelsList.Insert(0, new clLevelType(savedLevel, string.Empty, string.Empty));
                viewModel.ElevationBaseLevels =
                    new ListCollectionView(baseLevelsList);
                viewModel.ElevationBaseLevels.GroupDescriptions.Add(
                    new PropertyGroupDescription(ML.NewPickObjectAndOptionsBar.View.DBStorage.clStrings.GroupName));
                viewModel.SelectedElevationBase = baseLevelsList[0];
            }
            // first is true only when every note has the same KeepRotatedTextReadable. strikeOut
            // then carries that value, and otherwise stays null to mark a mixed selection.
            bool first = selectedTextNoteList.All(t =>
                t.KeepRotatedTextReadable == selectedTextNoteList[0].KeepRotatedTextReadable);
            bool? strikeOut = null;
            if (first)
            {
                strikeOut = selectedTextNoteList[0].KeepRotatedTextReadable;
            }
            viewModel.KeepReadable = strikeOut;
            viewModel.Initialize = false;
        }
        /// <summary>
        /// Returns every TextNoteType in the document, in collector order, as a pair of name and
        /// ElementId text.
        /// </summary>
        private static List<clLineType> GetLineTypes(Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).WhereElementIsElementType()
                .Cast<TextNoteType>().ToList()
                .Select(t => new clLineType(t.Name, t.Id.ToString())).ToList();
        }
        /// <summary>
        /// Snaps the elevation to the nearest multiple of accuracy. For example, 3.14159 with
        /// accuracy 0.01 gives 314.159, which rounds to 314 and so to 3.14. Math.Round uses
        /// banker's rounding here, so 2.5 steps becomes 2 and 3.5 becomes 4.
        /// </summary>
        static double RoundElevation(double accuracy, double elevation)
        {
            var round = Math.Round(elevation / accuracy, 0) * accuracy;
            return round;
        }
    }
}
