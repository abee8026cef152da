using Autodesk.Revit.DB;

namespace ObsoleteStoragesManager.Model;

/// <summary>
/// One storage of an older version of a plug-in: whether a document still holds its data, and moving that data to
/// the current storage. A plug-in's storage manager (IObsoleteStorageManager) runs its list of these.
/// </summary>
public interface IObsoleteStorage
{
    bool IsSubstitutionNeeded(Document doc);

    void SubstituteStorage(Document doc);
}
