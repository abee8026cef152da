/*
 * Implements ICreateAndLoad across two family documents: _docMain, given to the constructor, and
 * _doc, the second document exposed by GetSecondDocument. Cleaning and every FFCreator overload
 * pass both documents on to FFFamilyCleaner and FFVoidCreator. ReloadAndClose then loads them
 * outward one level at a time and closes them.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using WalEditorAdvanced.Enums;
using WalEditorAdvancedData;
using static WalEditorAdvanced.Translate.Keys;
using System;

namespace WalEditorAdvanced.FamilyWork.InterfaceCreateAndLoad
{
    internal class CreateAndLoadWithShared : ICreateAndLoad
    {
        private Document _docMain;
        private Document _doc;
        private string _path;

        public CreateAndLoadWithShared(Document mainDocument, string lastFamily)
        { 
            _docMain = mainDocument;
            _path = lastFamily;
        }
        public Document GetSecondDocument => _doc;

        public void CreateSecondDocument(Family fm, ref bool success, XYZ pOver)
        {
        }

        public void FFCleaner(bool HasNoInstances, IsDeleteExistFF Yes_No)
        {
            if (Yes_No == IsDeleteExistFF.Yes)
            {
                FFFamilyCleaner.DeleteAllFF(_docMain);
                // When Yes_No is Yes, _docMain is always cleaned, but the second document is
                // cleaned only when HasNoInstances is false.
                if (!HasNoInstances)
                    FFFamilyCleaner.DeleteAllFF(_doc);
            }
        }

        public void FFCreator(LstPairSolid allTops)
        {
            FFVoidCreator.Run(allTops, _docMain, _doc);
        }

        public void FFCreator(List<(Wall, List<Solid>, List<Solid>)> data)
        {
            LstPairSolid lstPairSolid = new LstPairSolid();
            foreach (var item in data)
            {
                // Item2 is used as the top side and Item3 as the bottom side here, as in
                // CreateAndLoadOnlyMain.
                List<Solid> lsttop = item.Item2.ToList();
                List<Solid> lstdwn = item.Item3.ToList();

                // Pairs are built by index up to the longer list, so with 2 tops and 4 bottoms,
                // pairs 2 and 3 hold only a bottom solid.
                int maxElements = Math.Max(lsttop.Count, lstdwn.Count);
                for (int i = 0; i < maxElements; i++)
                {
                    PairSolid pair = new PairSolid();
                    if (i < lsttop.Count) // Проверяем границы по top
                        pair.solidTop = item.Item2[i];

                    if (i < lstdwn.Count) // Проверяем границы по dwn
                        pair.solidBot = item.Item3[i];

                    lstPairSolid.Add(pair);
                }

            }

            FFVoidCreator.Run(lstPairSolid, _docMain, _doc);
        }

        public void FFCreator((Wall, List<Solid>, List<Solid>) item)
        {
            // Wrapping the tuple in a one-element list reuses the pairing above unchanged.
            FFCreator(new List<(Wall, List<Solid>, List<Solid>)> { item });
        }

        public void FFCreator(Solid solid, bool isTop)
        {
            LstPairSolid lstPairSolid = new LstPairSolid();
            PairSolid pair = new PairSolid();
            if (isTop)
                pair.solidTop = solid;
            else
                pair.solidBot = solid;
            lstPairSolid.Add(pair);

            FFVoidCreator.Run(lstPairSolid, _docMain, _doc);
        }

        public void ReloadAndClose(Document doc)
        {
            // The order matters: the second document is loaded into _docMain before _docMain is
            // loaded into doc, so doc receives the main family together with its changed nested
            // one. Both documents are closed without saving, so this object cannot be used again.
            FamilyLoader.ReLoad(_docMain, _doc);
            _doc.Close(false);

            FamilyLoader.ReLoad(doc, _docMain);
            _docMain.Close(false);
        }
    }
}
