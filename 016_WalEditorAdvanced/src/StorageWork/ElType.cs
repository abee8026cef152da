/*
 * Defines the element kinds FI, Wll and Blnds, plus a field service contract that adds its field
 * to an extensible-storage schema builder and reads the field's value back from an entity as a
 * string.
 */
using Autodesk.Revit.DB.ExtensibleStorage;




using System.Resources;

using WalEditorAdvanced.Common;

using WalEditorAdvanced.Enums;



using WallData = WalEditorAdvancedData.WallData;



using XYZ = Autodesk.Revit.DB.XYZ;



namespace WalEditorAdvanced.StorageWork

{
    public enum ElType

    {

        FI, Wll, Blnds

    }



    internal interface IFieldService

    {

        void AddFieldToSchema(SchemaBuilder builder);

        string ReadStorageData(Entity basicEntity, Schema schema);

    }

}
