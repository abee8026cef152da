/*
 * Declares the family-document operations: opening a second document for a family, creating FF
 * items from solid lists, from a wall's top and bottom solids or from one solid, cleaning FF
 * items, and reloading then closing the family document.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;

using WalEditorAdvanced.Enums;

using WalEditorAdvancedData;



namespace WalEditorAdvanced.FamilyWork

{

    interface ICreateAndLoad

    {

        void CreateSecondDocument(Family family, ref bool isLoad, XYZ point);

        void FFCleaner(bool isJustFFInProject, IsDeleteExistFF isDeleteExistFF);

        void FFCreator(LstPairSolid list);

        void FFCreator((

            Wall wall, List<Solid> solidTop, List<Solid> solidBot) wallset);



        void FFCreator(Solid solids, bool top);

        void ReloadAndClose(Document famDoc);



    }

}
