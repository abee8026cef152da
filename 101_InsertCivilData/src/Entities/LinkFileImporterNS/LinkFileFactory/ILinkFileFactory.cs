/*
 * Factory that imports the file at the given path into a document as a link file.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.LinkFileImporterNS.LinkFileFactory
{
    internal interface ILinkFileFactory
    {
        LinkFile Import(Document doc, string path);
    }
}
