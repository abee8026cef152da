/*
 * IFieldService for plain text: declares a simple string field under the given name and returns
 * its stored value unchanged.
 */
using Autodesk.Revit.DB.ExtensibleStorage;

namespace WalEditorAdvanced.StorageWork.Services
{
    internal class StringService : IFieldService
    {
        private string _val;
        public StringService(string s) { _val = s; }
        public void AddFieldToSchema(SchemaBuilder s)
        {
            s.AddSimpleField(_val, typeof(string));
        }

        public string ReadStorageData(Entity s, Schema v)
        {
            return s.Get<string>(v.GetField(_val));
        }
    }
}
