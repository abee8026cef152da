using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WalEditorAdvanced.FamilyWork
{
    /// <summary>
    /// A new family document made from the add-in's template, and the family it becomes once loaded
    /// into a project.
    /// </summary>
    internal class FamilyDocs
    {
        public Document familyDoc;
        public Family family;

        public FamilyDocs(UIApplication uiapp, string pathToRFT)
        {
            familyDoc = uiapp.Application.NewFamilyDocument(pathToRFT);
        }

        /// <summary>
        /// Loads the family document into doc (renamed when name is given; options null keeps a
        /// family of the same name) and closes it.
        /// </summary>
        public void LoadFamilyToProjectDocument(Document doc, string name, IFamilyLoadOptions options)
        {
            family = options == null ? FamilyLoader.Load(doc, familyDoc, name) : familyDoc.LoadFamily(doc, options);
            familyDoc.Close(false);
        }
    }
}
