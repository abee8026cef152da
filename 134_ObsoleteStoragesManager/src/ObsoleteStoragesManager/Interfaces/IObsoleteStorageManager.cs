/*
 * Contract for checking a Revit document for obsolete storages and replacing them with new ones.
 */
using Autodesk.Revit.DB;

namespace ObsoleteStoragesManager.Interfaces;
public interface IObsoleteStorageManager
{
    bool DoObsoleteStoragesExist(Document doc);

    void SubstituteObsoleteStoragesWithNewOnes(Document doc);
} 
