/*
 * Builds one Revit schedule for each stored planting setting whose GuidValue appears in the
 * requested names. CreateSchedules sets the active document and prepares the parameter map. It
 * stops with an empty list if the thumbnail fields are unresolved, no setting matches, or the map
 * lacks a row for the highest setting index. Each schedule gets a hidden mix name column, an area
 * column, one column per type and a total count column. It also gets a name unique among existing
 * schedules, a filter on the mix name, and a MixRecord saved on the schedule element.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PlantingAreaSchedule.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class PlantingScheduleBuilder2 : IScheduleFinder
{
    private readonly IElementProcessor parameterMap;
    private readonly IScheduleStore plantingStore;
    private readonly IScheduleProcessor scheduleRefresher;
    private readonly IElementFinder mixRecordStore;
    private readonly ApplicationBase application;
    private UIApplication uiApplication;
    /// <summary>
    /// Initialize sets this at the start of every CreateSchedules call, and every other method
    /// reads it, so none of them may run first.
    /// </summary>
    private Document document;

    public PlantingScheduleBuilder2(IElementProcessor parameterMap, IScheduleStore plantingStore, IScheduleProcessor scheduleRefresher, IElementFinder mixRecordStore, ApplicationBase application)
    {
        this.parameterMap = parameterMap;
        this.plantingStore = plantingStore;
        this.scheduleRefresher = scheduleRefresher;
        this.mixRecordStore = mixRecordStore;
        this.application = application;
    }

    public IList<ViewSchedule> CreateSchedules(
      UIApplication uiApplication,
      IList<string> names)
    {
        this.Initialize(uiApplication);
        if (!this.LoadParameters())
            return (IList<ViewSchedule>) new List<ViewSchedule>();
        IList<PlantingSettings> entitiesToCreate = this.GetPlantingSettings(names);
        if (!Enumerable.Any<PlantingSettings>(entitiesToCreate))
            return (IList<ViewSchedule>) new List<ViewSchedule>();
        // Max throws on an empty list, which the Any check above has already ruled out.
        int currentMaxIndex = this.GetMaxIndex(entitiesToCreate);
        if (!this.HasTypeParameters(currentMaxIndex))
            return (IList<ViewSchedule>) new List<ViewSchedule>();
        return this.BuildSchedules(entitiesToCreate);
    }

    private IList<ViewSchedule> BuildSchedules(IList<PlantingSettings> settingsList)
    {
        // IsModifiable is true while a transaction is already open, so the work joins the caller's
        // transaction instead of starting another, which Revit would refuse.
        return this.document.IsModifiable ? this.CreateAll(settingsList) : this.CreateAllInTransaction(settingsList);
    }

    private IList<ViewSchedule> CreateAll(IList<PlantingSettings> settingsList)
    {
        // The names are gathered once and shared by every CreateSchedule call, and SetUniqueName
        // adds each new name, so a name given to one schedule in this batch counts as taken for
        // the next.
        HashSet<string> existingNames = this.GetExistingScheduleNames();
        return Enumerable.ToList<ViewSchedule>(Enumerable.Select<PlantingSettings, ViewSchedule>((IEnumerable<PlantingSettings>) settingsList, (Func<PlantingSettings, ViewSchedule>) (settings => this.CreateSchedule(settings, existingNames))));
    }

    private HashSet<string> GetExistingScheduleNames()
    {
        return Enumerable.ToHashSet<string>(Enumerable.Select<Element, string>((IEnumerable<Element>) new FilteredElementCollector(this.document).OfClass(typeof (ViewSchedule)), (Func<Element, string>) (element => element.Name)));
    }

    private ViewSchedule CreateSchedule(PlantingSettings settings, HashSet<string> existingNames)
    {
        ElementId entitiesId = this.GetCategoryId(settings);
        ViewSchedule entity = ViewSchedule.CreateSchedule(this.document, entitiesId);
        IList<SchedulableField> entitySchedulableFields = entity.Definition.GetSchedulableFields();
        // Columns follow the call order: mix name, area, one column per type, then total count.
        // The mix name column must be added before AddMixNameFilter, which searches the schedule's
        // own fields for it.
        this.AddField(entity, entitySchedulableFields, EnvScheduleFieldType.PlantMixName);
        this.AddField(entity, entitySchedulableFields, EnvScheduleFieldType.PlantingArea);
        this.AddTypeFields(entity, entitySchedulableFields, settings);
        this.AddField(entity, entitySchedulableFields, EnvScheduleFieldType.TotalPlantingCount);
        this.SetUniqueName(entity, settings.Name, existingNames);
        this.AddMixNameFilter(entity, settings);
        entity.Definition.IsItemized = true;
        this.RefreshSchedule(entity);
        this.SaveMixRecord(entity, settings);
        return entity;
    }

    private ElementId GetCategoryId(PlantingSettings settings)
    {
        // From Revit 2022 on, InvalidElementId is passed, which ViewSchedule.CreateSchedule takes
        // as a multi-category schedule. Earlier versions use the category of the setting's floor
        // element, which must exist in the document.
        return this.application.IsRevit2022OrLater() ? ElementId.InvalidElementId : this.document.GetElement(settings.FloorId).Category.Id;
    }

    /// <summary>
    /// Stores the setting's GuidValue, its type names and its name on the schedule element through
    /// the IElementFinder, where that finder's later lookups can reach it.
    /// </summary>
    private void SaveMixRecord(ViewSchedule schedule, PlantingSettings settings)
    {
        List<string> typeIds = Enumerable.ToList<string>(Enumerable.Select<TypeRatio, string>(settings.Types, new Func<TypeRatio, string>(this.GetTypeName)));
        MixRecord note = new MixRecord(settings.GuidValue, typeIds, settings.Name);
        this.mixRecordStore.Save((Element) schedule, note);
    }

    private void RefreshSchedule(ViewSchedule schedule) => this.scheduleRefresher.RefreshSchedule(schedule);

    private void AddMixNameFilter(ViewSchedule schedule, PlantingSettings settings)
    {
        // With no resolvable mix name parameter, no filter is added, so the schedule is not
        // limited to this mix.
        ElementId mixNameFieldId = this.parameterMap.GetParameterId(EnvScheduleFieldType.PlantMixName);
        if (mixNameFieldId.Equals((object) ElementId.InvalidElementId))
            return;
        ScheduleField scheduleField = Enumerable.FirstOrDefault<ScheduleField>(Enumerable.Select<ScheduleFieldId, ScheduleField>((IEnumerable<ScheduleFieldId>) schedule.Definition.GetFieldOrder(), new Func<ScheduleFieldId, ScheduleField>(schedule.Definition.GetField)), (Func<ScheduleField, bool>) (field => mixNameFieldId.Equals((object) field.ParameterId)));
        if (scheduleField == null)
            return;
        // Keeps only rows whose mix name equals the setting's name; a setting named Meadow shows
        // only elements whose mix name parameter reads Meadow.
        ScheduleFilter filter = new ScheduleFilter(scheduleField.FieldId, ScheduleFilterType.Equal, settings.Name);
        schedule.Definition.AddFilter(filter);
    }

    private void SetUniqueName(ViewSchedule schedule, string name, HashSet<string> existingNames)
    {
        // A schedule that already carries the requested name is left as it is, and its name is not
        // added to the shared set.
        if (((Element) schedule).Name.Equals(name))
            return;
        string str = new UniqueNameGenerator().GenerateUniqueName(name, existingNames);
        ((Element) schedule).Name = str;
        ((ICollection<string>) existingNames).Add(str);
    }

    private void AddTypeFields(ViewSchedule schedule, IList<SchedulableField> schedulableFields, PlantingSettings settings)
    {
        for (int index = 0; index < settings.Types.Count; ++index)
        {
            // Type rows are numbered from 1, so three types use rows 1, 2 and 3. A row with an
            // invalid id, or one with no matching schedulable field, adds no column.
            ElementId fieldId = this.parameterMap.GetScheduleRowId(index + 1);
            if (!fieldId.Equals((object) ElementId.InvalidElementId))
            {
                SchedulableField schedulableField = Enumerable.FirstOrDefault<SchedulableField>((IEnumerable<SchedulableField>) schedulableFields, (Func<SchedulableField, bool>) (field => fieldId.Equals((object) field.ParameterId)));
                if (schedulableField != null)
                {
                    ScheduleField orAddField = schedule.Definition.AddField(schedulableField);
                    orAddField.DisplayType = ScheduleFieldDisplayType.Totals;
                    string typeId = settings.Types[index].TypeId;
                    Element element = this.document.GetElement(typeId);
                    if (element != null)
                        orAddField.ColumnHeading = element.Name;
                }
            }
        }
    }

    private void AddField(
      ViewSchedule schedule,
      IList<SchedulableField> schedulableFields,
      EnvScheduleFieldType fieldType)
    {
        // The target parameter id is fetched inside the predicate, so the map is asked again for
        // each candidate field.
        Func<SchedulableField, bool> predicate = (Func<SchedulableField, bool>) (field => field.ParameterId.Equals((object) this.parameterMap.GetParameterId(fieldType)));
        SchedulableField schedulableField = Enumerable.FirstOrDefault<SchedulableField>((IEnumerable<SchedulableField>) schedulableFields, predicate);
        if (schedulableField == null)
            return;
        ScheduleField orAddField = schedule.Definition.AddField(schedulableField);
        if (fieldType.IsPlantingAreaOrCount())
            orAddField.DisplayType = ScheduleFieldDisplayType.Totals;
        if (!fieldType.IsPlantMixName())
            return;
        // The mix name column is hidden but stays in the definition, where AddMixNameFilter finds
        // it and filters on it.
        orAddField.IsHidden = true;
    }

    private IList<ViewSchedule> CreateAllInTransaction(IList<PlantingSettings> settingsList)
    {
        Transaction transaction = new Transaction(this.document);
        try
        {
            // If CreateAll throws, Commit is skipped and the finally block disposes the started
            // transaction, which Revit rolls back, so no partial schedules remain.
            transaction.Start(StringDecoder.Decode(-934435154));
            IList<ViewSchedule> viewScheduleList = this.CreateAll(settingsList);
            transaction.Commit();
            return viewScheduleList;
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private bool HasTypeParameters(int maxIndex) => this.parameterMap.HasScheduleRow(maxIndex);

    private int GetMaxIndex(IList<PlantingSettings> settingsList)
    {
        return Enumerable.Max<PlantingSettings>(settingsList, settings => settings.Index);
    }

    private IList<PlantingSettings> GetPlantingSettings(IList<string> names)
    {
        // A stored setting is kept only when its GuidValue is in names; the result follows the
        // store's order, not the order of names.
        return Enumerable.ToList<PlantingSettings>(Enumerable.Where<PlantingSettings>(this.plantingStore.GetPlantingInformationsFromDataStorage(this.document), settings => names.Contains(settings.GuidValue)));
    }

    private bool LoadParameters()
    {
        this.parameterMap.Initialize(this.document);
        return this.parameterMap.AreThumbnailFieldsResolvable();
    }

    private void Initialize(UIApplication uiApplication)
    {
        this.uiApplication = uiApplication;
        this.document = uiApplication.ActiveUIDocument.Document;
    }

    /// <summary>
    /// A deleted type has no name, so its id is recorded in its place; the id never occurs in a
    /// heading, so a later header update leaves that column as it is.
    /// </summary>
    private string GetTypeName(TypeRatio typeRatio) => this.document.GetElement(typeRatio.TypeId)?.Name ?? typeRatio.TypeId;
}
