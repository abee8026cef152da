using NordeZa.Resources.Localizations;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Extensible storage provider. The schema GUIDs identify stored data, so changing them loses
/// access to data already saved in models.
/// </summary>
internal sealed class SchemaStorageProvider : IScheduleStore
{
    #region schema guids

    private System.Guid _guid = new System.Guid("0a123360-fa0b-4f47-a328-2426cfbde4d9");
    private System.Guid _fmhDefenitionGuid3 = new System.Guid("3a123360-fa0b-4f47-a328-2426cfbde4d9");
    #endregion

    #region mutable fields

    private Schema _value;
    private string _schemaName;
    private System.Guid _guid2;

    #endregion
}
