/*
 * Two IFieldService implementations for ElementId data. ArrayElementIdService declares an array
 * field of ElementId and ElementIdService declares a simple one, each under the name given to its
 * constructor. Reading looks that name up in the schema passed in, gets the value from the entity
 * and returns it as text.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Collections.Generic;

namespace WalEditorAdvanced.StorageWork.Services
{
    internal class ArrayElementIdService : IFieldService
    {
        private string _val;
        public ArrayElementIdService(string s) { _val = s; }
        public void AddFieldToSchema(SchemaBuilder s)
        {
            s.AddArrayField(_val, typeof(ElementId));
        }

        public string ReadStorageData(Entity s, Schema v)
        {
            // The ids are read back as one string, "@" between them.
            return Fn.ElementIdsToString(s.Get<IList<ElementId>>(v.GetField(_val)));
        }
    }
    internal class ElementIdService : IFieldService
    {
        private string _val;
        public ElementIdService(string s) { _val = s; }
        public void AddFieldToSchema(SchemaBuilder s)
        {
            s.AddSimpleField(_val, typeof(ElementId));
        }

        public string ReadStorageData(Entity s, Schema v)
        {
            return s.Get<ElementId>(v.GetField(_val)).ToString();
        }
    }
}
