/*
 * Reloads a link file in a document from the given path.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.LinkFileReloaderNS
{
    internal interface ILinkFileReloader
    {
        void Reload(Document doc, LinkFile linkFile, string path);
    }
}
