using System;
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.Storages.Obsolete
{
    /// <summary>
    /// An old schema of the tool: its data is copied to the new storage, then cleaned.
    /// </summary>
    public interface IObsoleteStorage
    {
        Guid GetGuid();

        void CopyToNewStorage(Element element);

        void CleanStorage(Element element);
    }
}
