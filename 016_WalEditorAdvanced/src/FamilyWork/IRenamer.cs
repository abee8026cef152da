/*
 * Renames through a document and a new name, and returns the Family.
 */
using Autodesk.Revit.DB;



namespace WalEditorAdvanced.FamilyWork

{

    interface IRenamer

    {

        Family Rename(Document document, string newName);

    }

}
