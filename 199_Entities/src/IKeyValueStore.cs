using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IKeyValueStore
{
    /// <summary>
    /// Stores plain string settings in the project document.
    /// </summary>
    void StoreSettings(Document doc, IDictionary<string, string> settings);

    IDictionary<string, string> LoadSettings(Document doc);
}
