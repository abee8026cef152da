using Autodesk.Revit.DB;
using System.Linq;


namespace WalEditorAdvanced.FamilyWork
{
    /// <summary>
    /// Gives access to the nested family and its document
    /// </summary>
    internal class SecondDocument
    {
        /// <summary>
        /// Finds the nested family through the first family instance in a document.
        /// </summary>
        public SecondDocument() { }

        
        
        /// <summary>
        /// Check Family existing
        /// </summary>
        /// <param name="doc">Main.Document</param>
        /// <returns>bool</returns>
        public static bool isExist(Document doc)
        {
            var families = Fn.GetFamilyInstances(doc);
            // True when at least one family instance exists, whatever its family.
            return families.Count >= 1;
        }

        /// <summary>
        /// Returns second Family
        /// </summary>
        /// <param name="doc">Main.Document</param>
        /// <returns>Family first Family from FamilyInstance in Document</returns>
        public static Autodesk.Revit.DB.Family GetFamily(Document doc)
        {
            // Throws if the document has no family instances.
            return Fn.GetFamilyInstances(doc).First<FamilyInstance>().Symbol.Family;
        }


        /// <summary>
        /// Returns false with both outputs null when there is no instance. Otherwise it opens the
        /// family for editing, and the caller owns and must close doc2.
        /// </summary>
        public static bool Get(Document doc, out Autodesk.Revit.DB.Family fam, out Document doc2)
        {
            fam = null;
            var lstFamInsts = Fn.GetFamilyInstances(doc);
            if (lstFamInsts.Count < 1)
            {
                doc2 = null;
                return false;
            }

            fam = lstFamInsts[0].Symbol.Family;
            doc2 = doc.EditFamily(fam);

            return true;
        }

    }
}
