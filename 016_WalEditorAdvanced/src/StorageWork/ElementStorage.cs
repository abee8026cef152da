using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.StorageWork.Services;

namespace WalEditorAdvanced.StorageWork
{
    /// <summary>
    /// Container for  <see cref="Autodesk.Revit.DB.ExtensibleStorage.Schema"/> с 
    /// <see cref="Autodesk.Revit.DB.ExtensibleStorage.Entity"/>/>
    /// проверяет наличие entity и считывает, если есть, иначе создает новый
    /// сохраняет данные в entity
    /// </summary>
    internal class ElementStorage
    {
        /// <summary>
        /// For every instance and type use unique guid
        /// </summary>
        private Schema _sсhema;
        private Element _element;
        private Entity _entity;
        private Guid _guid;
        /// <summary>
        /// Returns true if no storage
        /// </summary>
        public bool noStorageToRead = true;
        private TransactionRegim _tr;
        /// <summary>
        /// The bool is never read; it only tells this constructor apart from the Element one and
        /// selects the old wall schema.
        /// </summary>
        public ElementStorage(Wall wall,bool tes)
        {
            InitialiseElementStorage(wall, SFN.WllOLD.SchemaName, SFN.WllOLD.GetAllFields(), SFN.WllOLD.sGuid);
        }
        /// <summary>
        /// Constructor for family instance, wall or blend
        /// </summary>
        public ElementStorage(Element element)
        {
            // Any other element type leaves the schema unset, and a later Read or Save on it
            // fails.
            if (element is FamilyInstance)
            {
                
                InitialiseElementStorage(element, SFN.FI.SchemaName, SFN.FI.GetAllFields(), SFN.FI.sGuid);
            }
            else
            if (element is Wall)
            {
                InitialiseElementStorage(element, SFN.Wll.SchemaName, SFN.Wll.GetAllFields(), SFN.Wll.sGuid);
            }
            else
            if (element is Blend)
            {
                InitialiseElementStorage(element, SFN.Blnds.SchemaName, SFN.Blnds.GetAllFields(), SFN.Blnds.sGuid);
            }
        }
        /// <summary>
        /// Constructor for Wall from Instance
        /// </summary>
        public ElementStorage(Element element, string sStorageName)
        {
            if (element is FamilyInstance)
            {
                InitialiseElementStorage(element, SFN.FI.SchemaName, SFN.FI.GetAllFields(), SFN.FI.sGuid);
            }
        }
        /// <summary>
        /// Factory parameters for all wall classes
        /// </summary>
        private void InitialiseElementStorage(Element s, string v, List<string> x, string guid)
        {
            // When a transaction is already open, the document is modifiable, and the helpers
            // below neither start nor commit their own transactions.
            _tr = s.Document.IsModifiable ? TransactionRegim.inside : TransactionRegim.notInside;
            // The guid must be set before CreateSchema, because the builder is created with _guid.
            _guid =new Guid( guid);
            _element = s;
            _sсhema = CreateSchema(s, v, x);
            // An element with no entity gets a new empty entity, which is written only on Save.
            if (!s.GetEntity(_sсhema).IsValid())
            {
                _entity = new Entity(_sсhema);
                noStorageToRead = true;
            }
            else
            {
                Transaction t = new Transaction(s.Document, "Read");
                StartTransaction(ref t);
                _entity = s.GetEntity(_sсhema);
                CommitTransaction(ref t);
                noStorageToRead = false;
            }
        }
        /// <summary>
        /// Gets wall  <see cref="Autodesk.Revit.DB.ExtensibleStorage.Schema"/>
        /// </summary>
        private Schema CreateSchema(Element element, string sName, List<string> list)
        {


            Transaction t = new Transaction(element.Document, "Start");
            StartTransaction(ref t);


            // The schema is rebuilt from the same guid on every construction, so the name and
            // fields must stay identical for a given guid.
            SchemaBuilder f = new SchemaBuilder(_guid);
            f.SetSchemaName(sName);
            f.SetReadAccessLevel(AccessLevel.Public);
            f.SetWriteAccessLevel(AccessLevel.Public);


            foreach (string item in list)
            {
                FieldWorker fWorker = new FieldWorker(item);
                fWorker.AddFieldToSchemaBuilder(f);

            }

            Schema schema = f.Finish();

            CommitTransaction(ref t);
            return schema;

        }
        /// <summary>
        /// Checks schema and reads
        /// </summary>
        public string VRead(string a)
        {
            // Returns empty instead of reading an element that has no entity.
            if (noStorageToRead) return string.Empty;
            return Read(a);
        }
        public string Read(string name)
        {
            Transaction t = new Transaction(_element.Document, "Read");
            StartTransaction(ref t);
            Entity entity = _element.GetEntity(_sсhema);
            FieldWorker fw = new FieldWorker(name);
            // The field type is again taken from the name's suffix, so the name must be one of
            // this schema's fields.
            string value = fw.Read(entity, _sсhema);
            CommitTransaction(ref t);
            return value; 
        }

        /// <summary>
        /// Saves data to the entity
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"> Must be started with Name! Type is optional, must be added one they need to get all fields</param>
        /// <param name="value"></param>
        public void Save<T>(string name, T value)
        {
            Transaction t = new Transaction(_element.Document, "Write");
            StartTransaction(ref t);
            // T must match the field's declared type, or Entity.Set throws.
            Field field = _sсhema.GetField(name);
            _entity.Set<T>(field, value);
            _element.SetEntity(_entity);
            CommitTransaction(ref t);
            // The element now holds the entity, so VRead reads it back.
            noStorageToRead = false;
        }
        /// <summary>
        /// The transaction object is created in both modes but is only started when no outer
        /// transaction is open.
        /// </summary>
        private void StartTransaction(ref Transaction transaction)
        {
            if (_tr == TransactionRegim.notInside)
            {
                transaction.Start();
            }
        }
        private void CommitTransaction(ref Transaction transaction)
        {
            if (_tr == TransactionRegim.notInside)
            {
                transaction.Commit();
            }
        }
    }
}
