/*
 * Brings the schedules tied to selected planting mixes in line with each mix's current settings.
 * UpdateSchedules runs a fixed chain: bind the active document, initialize and check the parameter
 * source, read the stored mixes matching the given GUIDs, confirm a schedule row exists for the
 * highest mix index, then edit every schedule found for each mix. For each schedule, the loaded
 * MixRecord gives the state the schedule was last built from. Type columns are added or removed to
 * match the type count, then the name, column headers and mix-name filter are rewritten and the
 * schedule is refreshed. One set of schedule names is shared across all mixes so that renames stay
 * unique.
 */
using System;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PlantingAreaSchedule.Common;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// The only state kept between calls is the document and application last bound by UpdateSchedules,
/// so each call re-reads the mixes and schedules.
/// </summary>
internal sealed class PlantMixScheduleUpdater : IMessagePresenter
{

    #region paramater in constructor
    /// <summary>
    /// _mixComponent maps the mix-name field and the numbered type rows to parameter IDs, and
    /// InvalidElementId from it means the column is skipped; _schedulesManager finds schedules by
    /// mix GUID and loads each schedule's MixRecord.
    /// </summary>
    private readonly IElementProcessor _mixComponent;
    private readonly IScheduleStore _mixManager;
    private readonly IElementFinder _schedulesManager;
    private readonly IScheduleProcessor _scheduleUpdator;
    #endregion
    private Document _document;
    private UIApplication _application;

    public PlantMixScheduleUpdater(IElementProcessor mixComponent,
                                   IScheduleStore mixManager,
                                   IElementFinder schedulesManager,
                                   IScheduleProcessor scheduleUpdator)
    {
        _mixComponent = mixComponent;
        _mixManager = mixManager;
        _schedulesManager = schedulesManager;
        _scheduleUpdator = scheduleUpdator;
    }
    #region interface implement
    /// <summary>
    /// Any failed check returns silently with nothing changed. Example: GUIDs for two mixes with
    /// Index 3 and 7 pass only if a schedule row exists for 7.
    /// </summary>
    public void UpdateSchedules(UIApplication app, System.Collections.Generic.IList<string> elementsGuid)
    {
        _setParameters(app);
        if (!_documentAndPlugInsFulfillRequirements())
            return;
        var mixes = _getMixes(elementsGuid);
        if (!mixes.Any())
            return;
        var lastUnUseID = _getLastUnusedElementID(mixes);
        if (!_thereIsExistUnusedID(lastUnUseID))
            return;
        // Collected once so that renames of earlier schedules are seen by later ones.
        var scheduleNames = _getScheduleNames();
        foreach (var mix in mixes) { _changeSchedule(mix, scheduleNames); }
    }
    #endregion
    #region things about schedule
    private System.Collections.Generic.HashSet<string> _getScheduleNames()
    {
        return new Autodesk.Revit.DB.FilteredElementCollector(_document)
            .OfClass(typeof(ViewSchedule))
            .Select(element => element.Name).ToHashSet();
    }
    private void _changeSchedule(PlantingSettings mix, System.Collections.Generic.HashSet<string> scheduleNames)
    {
        foreach (var schedule in _getSchedules(mix)) { _changeSchedule(schedule, mix, scheduleNames); }
    }
    /// <summary>
    /// Columns are added or removed before headers are rewritten. The header pass covers only the
    /// first min(type count, recorded header count) types, and added columns already received the
    /// type name as their heading when inserted.
    /// </summary>
    private void _changeSchedule(ViewSchedule schedule, PlantingSettings mix, System.Collections.Generic.HashSet<string> scheduleNames)
    {
        var mixRecord = _schedulesManager.Load(schedule);
        _changeScheduleTypeColumns(schedule, mix, mixRecord);
        _renameSchedule(schedule, mixRecord, mix, scheduleNames);
        _updateScheduleTypeHeaders(schedule, mix, mixRecord);
        _updateMixNameFilter(schedule, mix);
        _refreshSchedule(schedule);
    }
    private void _refreshSchedule(ViewSchedule schedule)
    {
        _scheduleUpdator.RefreshSchedule(schedule);
    }
    /// <summary>
    /// Leaves exactly one Equal filter on the mix-name field, set to the current mix name. It
    /// returns without change if the parameter ID is invalid or the field is not in the schedule.
    /// </summary>
    private void _updateMixNameFilter(ViewSchedule schedule, PlantingSettings mix)
    {
        var scheduleMixNameFieldType = _mixComponent.GetParameterId(EnvScheduleFieldType.PlantMixName);
        if (scheduleMixNameFieldType.Equals(Autodesk.Revit.DB.ElementId.InvalidElementId)) { return; }
        var scheduleMixNameField = schedule.Definition.GetFieldOrder()
            .Select(schedule.Definition.GetField)
            .FirstOrDefault(field => field.ParameterId.Equals(scheduleMixNameFieldType));
        if (scheduleMixNameField == null) { return; }
        var existFilters = schedule.Definition.GetFilters();
        // Filters whose field IntegerValue is -1 are kept; of the rest, only Equal filters on the
        // mix-name field are dropped. Example: [Equal mix-name 'Old', Greater-than area] becomes
        // [Greater-than area, Equal mix-name 'New'], so the new filter goes last.
        var minFilters = existFilters.Where(filter => (filter.FieldId.IntegerValue != -1))
                                     .Where(filter => (filter.FieldId.IntegerValue == scheduleMixNameField.FieldId.IntegerValue))
                                            .Where(filter => filter.FilterType == ScheduleFilterType.Equal).ToList();
        var maxFilters = existFilters.Except(minFilters).ToList();
        schedule.Definition.SetFilters(maxFilters);
        var newFilter = new ScheduleFilter(scheduleMixNameField.FieldId, ScheduleFilterType.Equal, mix.Name);
        schedule.Definition.AddFilter(newFilter);
    }
    /// <summary>
    /// Type rows are numbered from 1, so mix.Types[i] pairs with row i + 1. Only the recorded
    /// former type name inside the heading is swapped, and any other text is kept: heading 'Shrub A
    /// qty', former 'Shrub A', new name 'Shrub B' gives 'Shrub B qty'. Types whose element is not
    /// found keep their heading.
    /// </summary>
    private void _updateScheduleTypeHeaders(ViewSchedule schedule, PlantingSettings mix, MixRecord mixRecord)
    {
        var fields = schedule.Definition.GetFieldOrder()
            .Select(schedule.Definition.GetField).ToList();
        var headersCount = Math.Min(mix.Types.Count, mixRecord.ScheduleFieldHeaders.Count);
        for (var i = 0; i < headersCount; i++)
        {
            var typeNameFieldType = _mixComponent.GetScheduleRowId(i + 1);
            if (typeNameFieldType.Equals(Autodesk.Revit.DB.ElementId.InvalidElementId)) { continue; }
            var scheduleField = fields.FirstOrDefault(field => field.ParameterId.Equals(typeNameFieldType));
            if (scheduleField == null) { continue; }
            var mixTypeElement = _document.GetElement(mix.Types[i].TypeId);
            if (mixTypeElement != null)
            {
                var newHeader = mixTypeElement.Name;
                var formerHeader = mixRecord.ScheduleFieldHeaders[i];
                var columnHeading = scheduleField.ColumnHeading;
                scheduleField.ColumnHeading = columnHeading.Replace(formerHeader, newHeader);
            }
        }
    }
    private int _getPositionIndex(System.Collections.Generic.IList<ScheduleField> fields, int fieldCount)
    {
        // Finds the highest field index among existing type columns 1..fieldCount, so new columns
        // follow them. If none exist, it falls back to one before the last field. fields must be
        // non-empty in that case, or Max throws.
        var previousFieldsIndex = Enumerable.Range(1, fieldCount).Select(num =>
        {
            var mixTypeField = _mixComponent.GetScheduleRowId(num);
            if (mixTypeField.Equals(Autodesk.Revit.DB.ElementId.InvalidElementId)) { return -1; }
            var existField = fields.FirstOrDefault(field => field.ParameterId.Equals(mixTypeField));
            if (existField == null) { return -1; }
            return existField.FieldIndex;
        }).DefaultIfEmpty(-1).Max();
        // Example: type rows 1..3 found at field indices 4, 5 and 7 give 7; if none are found and
        // the field indices are 0..9, the result is 8. A fieldCount of 0 gives an empty range,
        // which DefaultIfEmpty turns into -1.
        if (previousFieldsIndex != -1) { return previousFieldsIndex; }
        else { return fields.Max(field => field.FieldIndex) - 1; }
    }
    private System.Collections.Generic.IList<ViewSchedule> _getSchedules(PlantingSettings mix)
    {
        return _schedulesManager.FindElements(_document, mix.GuidValue)
            .OfType<ViewSchedule>()
            .ToList();
    }
    #endregion
    #region mix update
    /// <summary>
    /// Runs only when the mix name differs from the recorded one, and it replaces every occurrence
    /// of the old name. Example: 'Mix A Plan' with record 'Mix A' and mix 'Mix B' becomes 'Mix B
    /// Plan'. If that name is taken, the generator picks another one from the shared set.
    /// </summary>
    private void _renameSchedule(ViewSchedule schedule, MixRecord mixRecord, PlantingSettings mix, System.Collections.Generic.HashSet<string> scheduleNames)
    {
        if (mix.Name.Equals(mixRecord.MixName)) { return; }
        var scheduleNewName = schedule.Name.Replace(mixRecord.MixName, mix.Name);
        if (schedule.Name.Equals(scheduleNewName)) { return; }
        var tryNewName = new UniqueNameGenerator().GenerateUniqueName(scheduleNewName, scheduleNames);
        if (schedule.Name.Equals(tryNewName)) { return; }
        var formerName = schedule.Name;
        schedule.Name = tryNewName;
        scheduleNames.Remove(formerName);
        scheduleNames.Add(tryNewName);
    }
    private void _changeScheduleTypeColumns(ViewSchedule schedule, PlantingSettings mix, MixRecord mixRecord)
    {
        var typesCount = mix.Types.Count;
        var maxIndex = mixRecord.ScheduleFieldHeaders.Count;
        // The sign of type count minus recorded header count picks the branch. Five types against
        // 3 headers adds columns for types 4 and 5; 2 against 4 removes those for types 3 and 4;
        // equal counts change nothing.
        var diff = Math.Sign(typesCount - maxIndex);
        switch (diff)
        {
            case -1:
                _deleteScheduleMixTypeColumns(schedule, mix, maxIndex);
                break;
            case 1:
                _addScheduleMixTypeColumns(schedule, mix, maxIndex);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// New columns go right after the last existing type column, one after another, so their order
    /// follows mix.Types. Rows with no parameter ID or not offered by GetSchedulableFields are
    /// skipped without using up an index.
    /// </summary>
    private void _addScheduleMixTypeColumns(ViewSchedule schedule, PlantingSettings mix, int maxIndex)
    {
        var fields = schedule.Definition.GetFieldOrder()
            .Select(schedule.Definition.GetField)
            .ToList();
        var previousFieldsIndex = _getPositionIndex(fields, maxIndex);

        var addSchedulableFields = schedule.Definition.GetSchedulableFields();
        var nextAvailableIndex = previousFieldsIndex + 1;
        for (var i = maxIndex; i < mix.Types.Count; i++)
        {
            var typeID = _mixComponent.GetScheduleRowId(i + 1);
            if (typeID.Equals(Autodesk.Revit.DB.ElementId.InvalidElementId)) { continue; }
            var addField = addSchedulableFields.FirstOrDefault(field => field.ParameterId.Equals(typeID));
            if (addField != null)
            {
                var newField = schedule.Definition.InsertField(addField, nextAvailableIndex);
                nextAvailableIndex++;
                var mixTypeElement = _document.GetElement(mix.Types[i].TypeId);
                if (mixTypeElement != null)
                {
                    newField.ColumnHeading = mixTypeElement.Name;
                }
            }
        }
    }
    /// <summary>
    /// The loop offset cancels out: i starts at typesCount + 2 and row i - 1 is used, so rows
    /// typesCount + 1 through maxIndex are removed. With 2 types and 4 recorded headers, rows 3 and
    /// 4 go.
    /// </summary>
    private void _deleteScheduleMixTypeColumns(ViewSchedule schedule, PlantingSettings mix, int maxIndex)
    {
        var typesCount = mix.Types.Count;
        var diff = maxIndex - typesCount;
        var fields = schedule.Definition.GetFieldOrder()
            .Select(schedule.Definition.GetField).ToList();
        for (var i = typesCount + 2; i < typesCount + 2 + diff; i++)
        {
            var typeNameFieldType = _mixComponent.GetScheduleRowId(i - 1);
            if (typeNameFieldType.Equals(Autodesk.Revit.DB.ElementId.InvalidElementId)) { continue; }
            var scheduleField = fields.FirstOrDefault(field => field.ParameterId.Equals(typeNameFieldType));
            if (scheduleField != null)
            {
                schedule.Definition.RemoveField(scheduleField.FieldId);
            }
        }
    }
    #endregion
    #region tools
    /// <summary>
    /// Must run first, because every later step uses _document. Reading .Document throws if there
    /// is no active UI document.
    /// </summary>
    private void _setParameters(UIApplication app)
    {
        _application = app;
        _document = app.ActiveUIDocument.Document;
    }
    /// <summary>
    /// Initialize binds _mixComponent to the document before any parameter lookup, and a false
    /// result stops the whole update.
    /// </summary>
    private bool _documentAndPlugInsFulfillRequirements()
    {
        _mixComponent.Initialize(_document);
        return _mixComponent.AreFieldsResolvable();
    }
    /// <summary>
    /// Max throws on an empty list, so the caller checks that mixes is non-empty first.
    /// </summary>
    private int _getLastUnusedElementID(System.Collections.Generic.IList<PlantingSettings> mixes)
    {
        return mixes
            .Max(mix => mix.Index);
    }
    /// <summary>
    /// Keeps the stored mixes whose GuidValue is in the list; GUIDs with no stored mix are ignored.
    /// </summary>
    private System.Collections.Generic.IList<PlantingSettings> _getMixes(System.Collections.Generic.IList<string> elementsGuid)
    {
        return _mixManager.GetPlantingInformationsFromDataStorage(_document).Where(mix => elementsGuid.Contains(mix.GuidValue)).ToList();
    }
    private bool _thereIsExistUnusedID(int lastUnUseID)
    {
        return _mixComponent.HasScheduleRow(lastUnUseID);
    }
    #endregion
}
