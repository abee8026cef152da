/*
 * Keeps a document's link files: adds a file, lists all of them, deletes orphaned ones, and resets
 * the stored set to a given list.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.LinkFileManagerNS
{
    internal interface ILinkFileManager
    {
        void Add(Document doc, LinkFile linkFile);
        IList<LinkFile> GetAllLinkFiles(Document doc);

        void DeleteOrphaned(Document doc);

        void ResetLinkFiles(Document doc, List<LinkFile> linkFiles);
    }
}
