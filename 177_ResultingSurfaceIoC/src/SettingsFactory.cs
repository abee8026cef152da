using System;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class SettingsFactory : ExtensibleDataStore<SlopeConnectionSettings>, ISettingsStore
{
    #region Methods

    /// <summary>
    /// This fixed GUID identifies the stored schema, so changing it would leave settings already
    /// saved in models unread.
    /// </summary>
    protected override Guid GetSchemaGuid()
    {
        return new Guid("3763EEBF-6911-43D7-831B-BF86B1190440");
    }

    protected override string GetSchemaNameSuffix()
    {
        return "Топографическая поверхность";
    }

    /// <summary>
    /// When the model holds no stored settings, defaults are returned, so callers never receive
    /// null from this override.
    /// </summary>
    public override SlopeConnectionSettings Load(Document doc)
    {
        return base.Load(doc) ?? SlopeConnectionSettings.CreateDefault();
    }
    #endregion

}
