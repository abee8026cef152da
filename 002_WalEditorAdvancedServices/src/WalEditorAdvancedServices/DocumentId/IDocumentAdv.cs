/*
 * Declares the single lookup that gives a Revit document its string key.
 */
using Autodesk.Revit.DB;

namespace WalEditorAdvancedServices.DocumentId
{
    interface IDocumentAdv
    {
        string Id(Document doc);
    }
}
