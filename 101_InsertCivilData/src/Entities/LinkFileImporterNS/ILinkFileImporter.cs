/*
 * Imports the file at the given path into a document as a link file.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.LinkFileImporterNS
{
    internal interface ILinkFileImporter
    {
        LinkFile Import(Document doc, string path);
    }
}
