/*
 * Persists schedule data as strings in a Revit extensible-storage schema attached to a DataStorage
 * element in the document, and asks the user whether family thumbnails should be recreated.
 * Initialize must run first, because the schema GUID and name it picks from the Revit version
 * decide which schema every later lookup, read and write uses. Reads return empty text when no
 * DataStorage carries the schema or the field cannot be read. Writes create the DataStorage
 * element and the schema when they are missing. The planting settings list is stored as one JSON
 * string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using PlantingAreaSchedule.Entities.RecreateImagesMessageNS.MVVM.View;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class ExtensibleStorageRepository : IScheduleStore
    {
        private Schema _schema;

        /// <summary>
        /// Set only by Initialize, which must run before any lookup, read or write.
        /// </summary>
        private Guid _versionGuid;

        private string _versionName;

        private readonly Guid _versionGuidCurrent = new Guid(StringDecoder.xy(-934433279));

        private readonly Guid _versionGuidOld = new Guid(StringDecoder.xy(-934433190));

        public void Initialize(ControlledApplication application)
        {
            _versionGuid = GetVersionGuid(application);
            _versionName = GetVersionName(application);
        }

        private string GetVersionName(ControlledApplication application)
        {
            // VersionNumber is parsed as an invariant integer. Versions from 2024 on get one
            // schema name and earlier ones get the other; GetVersionGuid splits at the same year,
            // so name and GUID always match.
            int value = int.Parse(application.VersionNumber, CultureInfo.InvariantCulture);
            if (value < 2024)
            {
                return StringDecoder.xy(-934433169);
            }
            return StringDecoder.xy(-934433143);
        }

        private Guid GetVersionGuid(ControlledApplication application)
        {
            int baseRevitVersion = int.Parse(application.VersionNumber, CultureInfo.InvariantCulture);
            if (baseRevitVersion >= 2024)
            {
                return _versionGuidCurrent;
            }
            return _versionGuidOld;
        }

        /// <summary>
        /// Builds the schema whenever Schema.Lookup finds none or an invalid one, so writers always
        /// get a schema; each call also overwrites the _schema field.
        /// </summary>
        private Schema GetSchema()
        {
            _schema = Schema.Lookup(_versionGuid);
            if (_schema == null || !_schema.IsValidObject)
            {
                SetSchema();
            }
            return _schema;
        }

        /// <summary>
        /// Unlike GetSchema, this never builds the schema, so it may return null.
        /// </summary>
        private Schema GetSchemaForRead()
        {
            return Schema.Lookup(_versionGuid);
        }

        private void SetSchema()
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(_versionGuid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetSchemaName(_versionName);
            // Adds ten string fields whose names share one prefix followed by the index 0 to 9.
            for (int i = 0; i < 10; i++)
            {
                schemaBuilder.AddSimpleField(StringDecoder.xy(-934433114) + i, typeof(string));
            }
            _schema = schemaBuilder.Finish();
        }

        /// <summary>
        /// Any exception, such as a field name that is not in the schema, is swallowed and reported
        /// as empty text, the same as a missing or invalid entity.
        /// </summary>
        private string GetPayload(Element element, string fieldName)
        {
            try
            {
                _schema = GetSchema();
                Entity entity = element.GetEntity(_schema);
                if (!EntityIsvalid(entity))
                {
                    return string.Empty;
                }
                return entity.Get<string>(fieldName);
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Reuses the element's existing entity so its other fields keep their values; a new entity
        /// is made only when none is valid. As with any document change in Revit, the caller must
        /// have a transaction open.
        /// </summary>
        private void SetPayload(Element element, string fieldName, string fieldValue)
        {
            _schema = GetSchema();
            Entity entity = element.GetEntity(_schema);
            if (!EntityIsvalid(entity))
            {
                entity = new Entity(_schema);
            }
            entity.Set<string>(fieldName, fieldValue);
            element.SetEntity(entity);
        }

        public void WriteValue(Document document, string fieldName, string fieldValue)
        {
            Element element = GetDataStorage(document);
            SetPayload(element, fieldName, fieldValue);
        }

        public string ReadValue(Document document, string fieldName)
        {
            Element element = GetDataStorageForRead(document);
            if (element == null)
            {
                return string.Empty;
            }
            return GetPayload(element, fieldName);
        }

        /// <summary>
        /// The first DataStorage that carries this schema is reused, and a new one is created only
        /// when there is none, so repeated writes land on a single element.
        /// </summary>
        private Element GetDataStorage(Document document)
        {
            return GetDataStorageForRead(document) ?? CreateDataStorage(document);
        }

        private Element CreateDataStorage(Document document)
        {
            return DataStorage.Create(document);
        }

        private Element GetDataStorageForRead(Document document)
        {
            // The ExtensibleStorageFilter keeps only DataStorage elements that carry an entity of
            // the current version's schema.
            return (from p in new FilteredElementCollector(document).OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(_versionGuid))
                    .Cast<DataStorage>()
                    select p).FirstOrDefault();
        }

        private bool EntityIsvalid(Entity entity)
        {
            // The entity must be a live object, valid and tied to a schema before its fields are
            // read or reused.
            if (entity != null && entity.IsValidObject && entity.IsValid())
            {
                return entity.Schema != null;
            }
            return false;
        }

        public IList<PlantingSettings> GetPlantingInformationsFromDataStorage(Document document)
        {
            string payload = ReadValue(document, StringDecoder.xy(-934433067));
            return JsonConvert.DeserializeObject<IList<PlantingSettings>>(payload);
        }

        /// <summary>
        /// Builds a fresh entity instead of reusing the stored one. SetEntity therefore replaces
        /// the element's entity for this schema, and any other field written through WriteValue is
        /// not carried over.
        /// </summary>
        public void SetPlantingInformationToDataStorage(Document document, IList<PlantingSettings> plantingInformations)
        {
            Schema schema = GetSchema();
            Element dataStorage = GetDataStorage(document);
            Entity entity = new Entity(schema);
            string value = JsonConvert.SerializeObject(plantingInformations);
            entity.Set<string>(StringDecoder.xy(-934433067), value);
            dataStorage.SetEntity(entity);
        }
    }
/// <summary>
/// Decides whether thumbnails should be recreated. A stored Yes or No answers at once; otherwise a
/// modal dialog asks, and its answer is kept when SaveChoice is set, so later runs skip the dialog.
/// </summary>
internal sealed class RecreateImagesPrompt : IRunPrecondition
    {
        private readonly IStateHolder _choiceStore;

        public RecreateImagesPrompt(IStateHolder choiceStore)
        {
            _choiceStore = choiceStore;
        }

        public bool ShowRecreateImagesPrompt(UIApplication uiApplication)
        {
            PromptChoice storedChoice = _choiceStore.ReadStoredMode();
            if (storedChoice != PromptChoice.Undefined)
            {
                return storedChoice == PromptChoice.Yes;
            }
            ScheduleChoiceViewModel item = new ScheduleChoiceViewModel();
            RecreateImagesMessageView recreateImagesMessageView = new RecreateImagesMessageView
            {
                DataContext = item
            };
            // Making Revit's main window the owner ties the dialog to Revit while ShowDialog
            // blocks. The view model's answer is read only after the dialog closes.
            SetDialogOwner(recreateImagesMessageView, uiApplication);
            SetWindowPosition(recreateImagesMessageView);
            recreateImagesMessageView.ShowDialog();
            bool userChoice = item.IsRebuildRequested();
            if (item.SaveChoice)
            {
                _choiceStore.WriteStoredMode(userChoice ? PromptChoice.Yes : PromptChoice.No);
            }
            return userChoice;
        }

        private void SetWindowPosition(Window view)
        {
            view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        private void SetDialogOwner(Window view, UIApplication app)
        {
            new WindowInteropHelper(view).Owner = app.MainWindowHandle;
        }
    }
