/*
 * Creates a new planting-area schedule, or reworks the one in the active view, so that its fields,
 * filter, grouping and totals match the given options. Execute must run first: it stores the UI
 * application, active UI document and document, which every other member reads. BuildSchedules
 * wraps the optional thumbnail job and one schedule transaction in a single transaction group.
 * Inside the transaction, each schedule is configured, refreshed through the schedule processor,
 * tagged with its unique id, and saved into the document's settings. After the group is
 * assimilated, the schedules are made active and the final message is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PlantingAreaSchedule.Common;
using PlantingAreaSchedule.Entities.MultilangManagerNS;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class PlantingScheduleBuilder : IScheduleModeApplier
{
    private readonly ITextTranslator localizer;
    private readonly IElementProcessor parameterMap;
    private readonly IStartupHandler thumbnailJob;
    private readonly IScheduleActionRunner dialogLauncher;
    private readonly SettingsStorage settingsStorage;
    private readonly IScheduleProcessor scheduleRefresher;
    private readonly IElementTagger elementTagger;
    private readonly ApplicationBase application;
    /// <summary>
    /// These three are set by Initialize on each Execute call and are null before the first one.
    /// </summary>
    private UIApplication uiApplication;
    private UIDocument uiDocument;
    private Document document;

    public PlantingScheduleBuilder(
        ITextTranslator localizer,
        IElementProcessor parameterMap,
        IStartupHandler thumbnailJob,
        IScheduleActionRunner dialogLauncher,
        SettingsStorage settingsStorage,
        IScheduleProcessor scheduleRefresher,
        IElementTagger elementTagger,
        ApplicationBase application)
    {
        this.localizer = localizer;
        this.parameterMap = parameterMap;
        this.thumbnailJob = thumbnailJob;
        this.dialogLauncher = dialogLauncher;
        this.settingsStorage = settingsStorage;
        this.scheduleRefresher = scheduleRefresher;
        this.elementTagger = elementTagger;
        this.application = application;
    }

    private void Initialize(UIApplication uiApp)
    {
        uiApplication = uiApp;
        uiDocument = uiApp.ActiveUIDocument;
        document = uiDocument.Document;
    }

    public void Execute(UIApplication uiApp, ScheduleOptions options, ScheduleMode action)
    {
        Initialize(uiApp);
        var scheduleList = BuildSchedules(options, action);
        // Activation and the message happen only after BuildSchedules has returned, so they never
        // run while the transaction group is still open.
        FinishSchedules(scheduleList, action);
    }

    private void FinishSchedules(IList<ViewSchedule> schedules, ScheduleMode action)
    {
        ActivateSchedules(schedules);
        LaunchDialog(action);
    }

    private void LaunchDialog(ScheduleMode action)
    {
        dialogLauncher.ShowFinalMessage(uiApplication, action);
    }

    /// <summary>
    /// Each assignment replaces the previous active view, so the last schedule in the list ends up
    /// active.
    /// </summary>
    private void ActivateSchedules(IList<ViewSchedule> schedules)
    {
        foreach (var schedule in schedules)
            uiDocument.ActiveView = schedule;
    }

    private void SaveSettings(ScheduleOptions options)
    {
        IList<EnvScheduleFieldType> fieldTypes = options.GetSortedFieldTypes();

        settingsStorage.SaveSettings(document, new ScheduleSettings(fieldTypes, options.IsItemiseEveryInstance, options.IsGroupByMixName));
    }

    private IList<ViewSchedule> BuildSchedules(ScheduleOptions options, ScheduleMode action)
    {
        // Assimilate merges the thumbnail job's changes and the schedule transaction into one undo
        // step. If anything throws first, the finally block disposes the group without
        // assimilating it, which rolls the whole group back.
        var transGroup = new TransactionGroup(document);

        try
        {
            string transName = localizer.Translate2(MultiLangKey.TransactionName);

            transGroup.Start(transName);

            // Thumbnails are generated only when the FamilyThumbnail field is selected, and before
            // the schedule transaction starts.
            if (IsNeedGenerateSheetImage(options))
                GenerateThumbnails();

            var scheduleList = CreateSchedules(options, action);

            transGroup.Assimilate();

            return scheduleList;
        }
        finally
        {
            transGroup.Dispose();
        }
    }

    private IList<ViewSchedule> CreateSchedules(ScheduleOptions options, ScheduleMode action)
    {
        // If CreateSchedule throws, Dispose runs without Commit and the transaction's changes are
        // rolled back.
        var t = new Transaction(document);

        try
        {
            t.Start(StringDecoder.Decode(-934434813));

            // ToList forces every schedule to be built here, before Commit; a deferred Select
            // would only run after the transaction had closed.
            var scheduleList = GetCategoryIds(action)
                .Select(categoryId =>
                {
                    ViewSchedule schedule = CreateSchedule(categoryId, options, action);
                    return schedule;
                })
                .ToList();

            t.Commit();

            return scheduleList;
        }
        finally
        {
            ((IDisposable)t).Dispose();
        }
    }

    private ViewSchedule CreateSchedule(ElementId categoryId, ScheduleOptions options, ScheduleMode action)
    {
        // Refresh follows configuration, so the refresher sees the final set of fields.
        var schedule = ConfigureSchedule(options, action, categoryId);

        RefreshSchedule(schedule);

        TagSchedule(schedule);

        SaveSettings(options);

        return schedule;
    }

    /// <summary>
    /// Always returns exactly one id. For RebuildCurrent, the null is never used, because
    /// GetOrCreateSchedule takes the active view instead. For Revit 2022 or later, InvalidElementId
    /// asks Revit for a multi-category schedule; otherwise the schedule is for floors.
    /// </summary>
    private IList<ElementId> GetCategoryIds(ScheduleMode action)
    {
        if (action.Equals(ScheduleMode.RebuildCurrent)) return new List<ElementId> { null };

        if (application.IsRevit2022OrLater()) return new List<ElementId> { ElementId.InvalidElementId };

        return new List<ElementId> { new ElementId(BuiltInCategory.OST_Floors) };
    }

    private void TagSchedule(ViewSchedule schedule)
    {
        elementTagger.StoreUniqueId(schedule);
    }

    private void RefreshSchedule(ViewSchedule schedule)
    {
        scheduleRefresher.RefreshSchedule(schedule);
    }

    private bool IsNeedGenerateSheetImage(ScheduleOptions options)
    {
        return options.GetSortedFieldTypes().Contains(EnvScheduleFieldType.FamilyThumbnail);
    }

    private void GenerateThumbnails()
    {
        thumbnailJob.Run(uiApplication);
    }

    private ViewSchedule ConfigureSchedule(ScheduleOptions options, ScheduleMode action, ElementId categoryId)
    {
        ViewSchedule viewSchedule;

        // The names are gathered before a new schedule exists, so the set holds only names that
        // were already in the document.
        var names = GetScheduleNames();
        viewSchedule = GetOrCreateSchedule(action, categoryId);

        // Every enum value is visited, not only the selected ones, so on a rebuild any unselected
        // field is removed and the schedule ends up matching the options exactly.
        var fieldTypes = Enum.GetValues(typeof(EnvScheduleFieldType))
            .Cast<EnvScheduleFieldType>()
            .ToList();

        var selectedFields = options.GetSortedFieldTypes();

        foreach (var fieldType in fieldTypes)
        {
            if (selectedFields.Contains(fieldType))
                AddField(viewSchedule, fieldType);
            else
                RemoveField(viewSchedule, fieldType);
        }

        // Only new schedules are renamed; a rebuilt schedule keeps its name.
        if (IsNeed2Set(action))
            RenameSchedule(viewSchedule, names);

        AddMixNameFilter(viewSchedule);

        SetMixNameGrouping(viewSchedule, options.IsGroupByMixName);

        if (!options.IsItemiseEveryInstance)
            SetNotItemized(viewSchedule);
        else
            SetItemized(viewSchedule, options);

        return viewSchedule;
    }

    private bool IsNeed2Set(ScheduleMode action)
    {
        return action.Equals(ScheduleMode.CreateNew);
    }

    /// <summary>
    /// Nothing happens when the type maps to no parameter or when the schedule has no field for it.
    /// </summary>
    private void RemoveField(ViewSchedule schedule, EnvScheduleFieldType fieldType)
    {
        var cEnvParamId = parameterMap.GetParameterId(fieldType);
        if (cEnvParamId.Equals(ElementId.InvalidElementId)) return;

        var scheduleField = schedule.Definition.GetFieldOrder()
            .Select(schedule.Definition.GetField)
            .FirstOrDefault(a => a.ParameterId == cEnvParamId);

        if (scheduleField == null) return;

        schedule.Definition.RemoveField(scheduleField.FieldId);
    }

    private void AddField(ViewSchedule schedule, EnvScheduleFieldType fieldType)
    {
        var field = InsertField(schedule, fieldType);
        if (field == null) return;

        // Planting area and count fields are set to display totals.
        if (FieldTypeExtensions.IsPlantingAreaOrCount(fieldType)) field.DisplayType = ScheduleFieldDisplayType.Totals;
    }

    private ScheduleField InsertField(ViewSchedule schedule, EnvScheduleFieldType fieldType)
    {
        var cEnvParamId = parameterMap.GetParameterId(fieldType);
        // Returns null when the type is unmapped, when its field is already present (so a rebuild
        // never adds a duplicate), or when the schedule cannot show that parameter.
        if (cEnvParamId.Equals(ElementId.InvalidElementId)) return null;

        var scheduleFields = schedule.Definition.GetFieldOrder().Select(schedule.Definition.GetField).ToList();
        if (scheduleFields.FirstOrDefault(a => a.ParameterId == cEnvParamId) != null)
            return null;

        var schedulableField = schedule.Definition.GetSchedulableFields().FirstOrDefault(a => a.ParameterId == cEnvParamId);
        if (schedulableField == null) return null;

        var targetIndex = GetInsertIndex(scheduleFields, fieldType);

        return schedule.Definition.InsertField(schedulableField, targetIndex);
    }

    /// <summary>
    /// Keeps inserted fields in enum order relative to the known fields already present. Example,
    /// with enum order A &lt; B &lt; C: if A is at 0 and C is at 1, B goes after A at index 1. If
    /// only C is present, at 0, B goes before it at 0. If no known field is present, B goes at the
    /// end; an empty list gives 0.
    /// </summary>
    private int GetInsertIndex(List<ScheduleField> scheduleFields, EnvScheduleFieldType type)
    {
        if (!CollectionChecks.HasItems(scheduleFields)) return 0;

        var previosFieldIndex = FindPreviousFieldIndex(scheduleFields, type);
        if (previosFieldIndex != -1) return previosFieldIndex + 1;

        var nextFieldIndex = FindNextFieldIndex(scheduleFields, type);
        if (nextFieldIndex != -1) return nextFieldIndex;

        return scheduleFields.Count;
    }

    /// <summary>
    /// Returns the smallest FieldIndex among present fields whose type comes later in the enum, or
    /// -1 if there is none.
    /// </summary>
    private int FindNextFieldIndex(List<ScheduleField> fields, EnvScheduleFieldType type)
    {
        var indices = Enum.GetValues(typeof(EnvScheduleFieldType))
            .Cast<EnvScheduleFieldType>()
            .Where(x => x > type)
            .Select(x => FindFieldIndex(fields, x))
            .Where(x => x.HasValue)
            .ToList();

        if (!CollectionChecks.HasItems(indices)) return -1;

        return indices.Where(x => x.HasValue).Min(x => x.Value);
    }

    /// <summary>
    /// Returns null when no schedule field uses the type's parameter.
    /// </summary>
    private int? FindFieldIndex(List<ScheduleField> fields, EnvScheduleFieldType type)
    {
        var schedulableParam = parameterMap.GetParameterId(type);
        var candidateField = fields.FirstOrDefault(x => x.ParameterId == schedulableParam);
        return candidateField?.FieldIndex;
    }

    /// <summary>
    /// Returns the largest FieldIndex among present fields whose type comes earlier in the enum, or
    /// -1 if there is none.
    /// </summary>
    private int FindPreviousFieldIndex(List<ScheduleField> fields, EnvScheduleFieldType type)
    {
        var indices = Enum.GetValues(typeof(EnvScheduleFieldType))
            .Cast<EnvScheduleFieldType>()
            .Where(x => x < type)
            .Select(x => FindFieldIndex(fields, x))
            .Where(x => x.HasValue)
            .ToList();

        if (!CollectionChecks.HasItems(indices)) return -1;

        return indices.Where(x => x.HasValue).Max(x => x.Value);
    }

    private ViewSchedule GetOrCreateSchedule(ScheduleMode action, ElementId categoryId)
    {
        switch (action)
        {
            case ScheduleMode.CreateNew: return ViewSchedule.CreateSchedule(document, categoryId);
            // For a rebuild, categoryId is ignored and the active graphical view is used as a
            // schedule.
            case ScheduleMode.RebuildCurrent: return uiDocument.ActiveGraphicalView as ViewSchedule;
            default: throw new ArgumentOutOfRangeException(StringDecoder.Decode(-934434762), action, null);
        }
    }

    private void SetItemized(ViewSchedule schedule, ScheduleOptions options)
    {
        schedule.Definition.IsItemized = true;
        // With itemized rows, the grand total is shown only when rows are not grouped by mix name.
        schedule.Definition.ShowGrandTotal = !options.IsGroupByMixName;
    }

    private void SetNotItemized(ViewSchedule schedule)
    {
        schedule.Definition.ShowGrandTotal = true;
        schedule.Definition.IsItemized = false;
    }

    /// <summary>
    /// Does nothing unless the mix name parameter is mapped and its field is present. If the field
    /// is already a sort/group field, only its footer flag is changed, and the edited list is
    /// written back with SetSortGroupFields. Otherwise the field is added after any existing
    /// sort/group fields.
    /// </summary>
    private void SetMixNameGrouping(ViewSchedule schedule, bool showFooter)
    {
        var mixName = parameterMap.GetParameterId(EnvScheduleFieldType.PlantMixName);
        if (mixName.Equals(ElementId.InvalidElementId))
            return;

        var candidateField = schedule.Definition.GetFieldOrder()
            .Select(schedule.Definition.GetField)
            .FirstOrDefault(a => a.ParameterId.Equals(mixName));

        if (candidateField == null) return;

        var scheduleFieldIds = schedule.Definition.GetSortGroupFields();

        var existFieldOrder = scheduleFieldIds.FirstOrDefault(a => a.FieldId.Equals(candidateField.FieldId));
        if (existFieldOrder != null)
        {
            existFieldOrder.ShowFooter = showFooter;
            schedule.Definition.SetSortGroupFields(scheduleFieldIds);
            return;
        }

        var fieldOrder = new ScheduleSortGroupField(candidateField.FieldId) { ShowFooter = showFooter };

        schedule.Definition.AddSortGroupField(fieldOrder);
    }

    /// <summary>
    /// Adds a HasParameter filter on the mix name field. An existing filter of that kind is kept,
    /// so repeated rebuilds never stack duplicate filters.
    /// </summary>
    private void AddMixNameFilter(ViewSchedule schedule)
    {
        var mixName = parameterMap.GetParameterId(EnvScheduleFieldType.PlantMixName);
        if (mixName.Equals(ElementId.InvalidElementId))
            return;

        var candidateField = schedule.Definition.GetFieldOrder()
            .Select(schedule.Definition.GetField)
            .FirstOrDefault(a => a.ParameterId.Equals(mixName));

        if (candidateField == null) return;

        var existVal = schedule.Definition.GetFilters()
            .FirstOrDefault(a => a.FieldId.Equals(candidateField.FieldId) && a.FilterType.Equals(ScheduleFilterType.HasParameter));
        if (existVal != null) return;

        var filter = new ScheduleFilter(candidateField.FieldId, ScheduleFilterType.HasParameter);

        schedule.Definition.AddFilter(filter);
    }

    private HashSet<string> GetScheduleNames()
    {
        var names = new FilteredElementCollector(document)
            .OfClass(typeof(ViewSchedule))
            .Select(x => x.Name).ToHashSet();

        return names;
    }

    private void RenameSchedule(ViewSchedule schedule, HashSet<string> existingNames)
    {
        // The schedule is left as it is if it already carries the translated base name; otherwise
        // the base name and the existing names go to UniqueNameGenerator.
        var baseScheduleName = localizer.Translate2(MultiLangKey.BaseScheduleName);
        if (schedule.Name.Equals(baseScheduleName))
            return;

        var newScheduleName = new UniqueNameGenerator().GenerateUniqueName(baseScheduleName, existingNames);

        schedule.Name = newScheduleName;
    }
}
