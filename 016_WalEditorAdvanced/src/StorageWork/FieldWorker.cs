/*
 * Maps a storage field name to the service that adds that field to a schema and reads it back. The
 * type comes from the text after the first underscore, matched case-insensitively against
 * iStorageType, and a name with no underscore counts as iString. AddFieldToSchemaBuilder and Read
 * both forward to the chosen service.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Linq;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.StorageWork.Services;

namespace WalEditorAdvanced.StorageWork
{
    internal class Chooser
    {
        public iStorageType storageType;
        public IFieldService fieldService;
        public Chooser(iStorageType s, IFieldService v)
        {
            storageType = s;
            fieldService = v;
        }
    }
    internal class FieldWorker
    {
        private string _fieldName;
        private iStorageType _storageType;
        private IFieldService _fieldService;
        public FieldWorker(string s)
        {
            _fieldName = s;
            string ss;
            if (!s.Contains('_')) ss = iStorageType.iString.ToString();
            else ss = s.Substring(s.IndexOf('_') + 1);
            System.Enum.TryParse(ss, true, out _storageType);
            var up = new List<Chooser> {
            new Chooser(iStorageType.iString, new StringService(s)),
            new Chooser(iStorageType.iElementId, new ElementIdService(s)),
            new Chooser(iStorageType.iArrayElementId, new ArrayElementIdService(s))
            }.Where(x => x.storageType == _storageType).ToList();

            // Reached when the parsed type matches none of the three choosers above.
            if (up.Count == 0) throw new Exception("Name of field must contains type of data in the sufix: _");
            _fieldService = up.First().fieldService;
        }

        internal void AddFieldToSchemaBuilder(SchemaBuilder f)
        {
            _fieldService.AddFieldToSchema(f);
        }

        internal string Read(Entity entity, Schema schema)
        {
            return _fieldService.ReadStorageData(entity, schema);
        }
    }
}
