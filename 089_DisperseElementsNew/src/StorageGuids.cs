using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System;
using DisperseElementsNew.Common;
using Autodesk.Revit.DB.ExtensibleStorage;

/// <summary>
/// Ids of the two storage schemas for saved scatter groups, one of them the 2024 variant.
/// </summary>
internal sealed class StorageGuids
{
    public static Guid scatterGroupGuid2024 = new Guid(ProjectGuid.ScatterGroupStorageGuid_2024);
    public static Guid scatterGroupGuid = new Guid(ProjectGuid.ScatterGroupStorageGuid);

    /// <summary>
    /// The placement settings that the other storages do not keep (the mix, view flags, find-my-host,
    /// keep-inside-boundary and the offset, method and spacing texts are kept apart), as JSON in one
    /// field. Elements are kept by their ids; the number of placed elements is kept as the host count.
    /// </summary>
    private sealed class StoredSettings
    {
        public bool UseCustomSpacing;
        public double RotationAngle;
        public bool IsRandomRotation;
        public double GridLength;
        public double GridWidth;
        public bool AlignToGrid;
        public int MaxAttempts;
        public double GridRotation;
        public int Randomizing;
        public long PlacementFamilyId = -1;
        public long TargetElementId = -1;
        public List<string> FamilyNames = new List<string>();
        public bool KeepHostAssociation;
        public long ReferenceLevelId = -1;
        public double OffsetFromLevel;
        public int HostCount;
    }

    private static Schema GetSchema()
    {
        var schema = Schema.Lookup(scatterGroupGuid);
        if (schema == null || !schema.IsValidObject)
        {
            var builder = new SchemaBuilder(scatterGroupGuid);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName("ScatterGroupStorage");
            builder.AddSimpleField("Settings", typeof(string));
            schema = builder.Finish();
        }
        return schema;
    }

    /// <summary>
    /// Keeps the settings on the element (a placed group); needs an open transaction.
    /// </summary>
    public static void ChangeFailuresBehavior(Element element, DisperseSettings settings)
    {
        var stored = new StoredSettings
        {
            UseCustomSpacing = settings.GetUseCustomSpacing(),
            RotationAngle = settings.RotationAngle,
            IsRandomRotation = settings.IsRandomRotation,
            GridLength = settings.GridLength,
            GridWidth = settings.GridWidth,
            AlignToGrid = settings.GetAlignToGrid(),
            MaxAttempts = settings.GetMaxAttempts(),
            GridRotation = settings.GridRotation,
            Randomizing = settings.Randomizing,
            PlacementFamilyId = settings.GetPlacementFamily()?.Id.Value ?? -1,
            TargetElementId = settings.GetTargetElement()?.Id.Value ?? -1,
            FamilyNames = settings.GetFamilyNames().ToList(),
            KeepHostAssociation = settings.GetKeepHostAssociation(),
            ReferenceLevelId = settings.GetReferenceLevel()?.Id.Value ?? -1,
            OffsetFromLevel = settings.OffsetFromLevel,
            HostCount = settings.GetSelectedElementIds().Count
        };
        var entity = new Entity(GetSchema());
        entity.Set("Settings", Newtonsoft.Json.JsonConvert.SerializeObject(stored));
        element.SetEntity(entity);
    }

    /// <summary>
    /// Keeps the settings on the document's data storage; creating it needs an open transaction.
    /// </summary>
    public static void ChangeFailuresBehavior(Document doc, DisperseSettings settings)
    {
        ChangeFailuresBehavior(FindStorage(doc) ?? DataStorage.Create(doc), settings);
    }

    /// <summary>
    /// The settings kept on the element, which becomes their host element; the defaults where it keeps
    /// none. Elements that are gone stay unset.
    /// </summary>
    public static DisperseSettings CreateSettings(Element element)
    {
        var settings = DisperseSettings.CreateDefault();
        var entity = element.GetEntity(GetSchema());
        if (entity != null && entity.IsValid())
        {
            var stored = Newtonsoft.Json.JsonConvert.DeserializeObject<StoredSettings>(entity.Get<string>("Settings"));
            var doc = element.Document;
            settings.SetUseCustomSpacing(stored.UseCustomSpacing);
            settings.RotationAngle = stored.RotationAngle;
            settings.IsRandomRotation = stored.IsRandomRotation;
            settings.GridLength = stored.GridLength;
            settings.GridWidth = stored.GridWidth;
            settings.SetAlignToGrid(stored.AlignToGrid);
            settings.SetMaxAttempts(stored.MaxAttempts);
            settings.GridRotation = stored.GridRotation;
            settings.Randomizing = stored.Randomizing;
            settings.SetPlacementFamily(doc.GetElement(new ElementId(stored.PlacementFamilyId)) as FamilySymbol);
            settings.SetTargetElement(doc.GetElement(new ElementId(stored.TargetElementId)));
            settings.SetFamilyNames(stored.FamilyNames);
            settings.SetKeepHostAssociation(stored.KeepHostAssociation);
            settings.SetReferenceLevel(doc.GetElement(new ElementId(stored.ReferenceLevelId)) as Level);
            settings.OffsetFromLevel = stored.OffsetFromLevel;
            settings.SetHostCount(stored.HostCount);
        }
        if (!(element is DataStorage))
            settings.SetHostElement(element);
        return settings;
    }

    /// <summary>
    /// The settings last kept in the document; the defaults when it keeps none.
    /// </summary>
    public static DisperseSettings CreateSettings(Document doc)
    {
        var storage = FindStorage(doc);
        return storage == null ? DisperseSettings.CreateDefault() : CreateSettings(storage);
    }

    private static DataStorage FindStorage(Document doc) =>
        new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(scatterGroupGuid)).Cast<DataStorage>().FirstOrDefault();
}
