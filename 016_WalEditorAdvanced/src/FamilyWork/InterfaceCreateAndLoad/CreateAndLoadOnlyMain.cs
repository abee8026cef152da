/*
 * Implements ICreateAndLoad on one family document held in _doc. It removes existing FF elements,
 * turns solids into top/bottom pairs that FFVoidCreator.Run builds in _doc, and finally loads _doc
 * into a target document and closes it. Every FFCreator overload reduces its input to an
 * LstPairSolid before making the same Run call. ReloadAndClose must come last, because _doc is
 * closed there.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using WalEditorAdvanced.Enums;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.FamilyWork.InterfaceCreateAndLoad
{
    internal class CreateAndLoadOnlyMain : ICreateAndLoad
    {
        private Document _doc;
        private string _path;

        public CreateAndLoadOnlyMain(Document doc, string path)
        {
            _doc = doc;
            _path = path;
        }

        public void CreateSecondDocument(Family fm, ref bool success, XYZ pOver)
        {
        }

        public void FFCleaner(bool HasNoInstances, IsDeleteExistFF Yes_No)
        {
            if (Yes_No == IsDeleteExistFF.Yes)
            {
                FFFamilyCleaner.DeleteAllFF(_doc);

                // When _doc holds a family instance, the family of the first one is opened for
                // editing and cleaned too. It is then loaded back into _doc and closed without
                // saving, so FF removal also reaches that nested family.
                if (SecondDocument.isExist(_doc))
                {
                    Family tarFamily = Fn.GetFamily(Fn.GetFamilyInstances(_doc).First());
                    Document secDoc = tarFamily.Document.EditFamily(tarFamily);

                    FFFamilyCleaner.DeleteAllFF(secDoc);

                    FamilyLoader.ReLoad(_doc, secDoc);
                    secDoc.Close(false);
                }
            }
        }
        public void FFCreator(List<(Wall, List<Solid>, List<Solid>)> data)
        {
            LstPairSolid lstPairSolid = new LstPairSolid();
            foreach (var item in data)
            {
                List<Solid> lsttop = item.Item2.ToList();
                List<Solid> lstdwn = item.Item3.ToList();

                // Solids are paired by index up to the longer list, and the shorter list leaves
                // one side unset. With 3 tops and 1 bottom, pair 0 gets both solids, while pairs 1
                // and 2 get only a top.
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

            FFVoidCreator.Run(lstPairSolid, _doc);
        }

        public void FFCreator(LstPairSolid data)
        {

            FFVoidCreator.Run(data, _doc);
        }

        public void FFCreator((Wall, List<Solid>, List<Solid>) _item)
        {
            LstPairSolid lstPairSolid = new LstPairSolid();
            List<Solid> lsttop = _item.Item2.ToList();
            List<Solid> lstdwn = _item.Item3.ToList();

            int maxElements = Math.Max(lsttop.Count, lstdwn.Count);
            for (int i = 0; i < maxElements; i++)
            {
                PairSolid pair = new PairSolid();
                if (i < lsttop.Count) // Проверяем границы по top
                    pair.solidTop = _item.Item2[i];

                if (i < lstdwn.Count) // Проверяем границы по dwn
                    pair.solidBot = _item.Item3[i];

                lstPairSolid.Add(pair);
            }

            FFVoidCreator.Run(lstPairSolid, _doc);
        }

        public void FFCreator(Solid solid, bool isTop)
        {
            LstPairSolid lstPairSolid = new LstPairSolid();
            PairSolid pair = new PairSolid();

            // The pair carries only the side chosen by isTop, and the other side stays as
            // PairSolid leaves it.
            if (isTop)
                pair.solidTop = solid;
            else
                pair.solidBot = solid;

            
            lstPairSolid.Add(pair);

            FFVoidCreator.Run(lstPairSolid, _doc);
        }

        public void ReloadAndClose(Document doc)
        {
            // _doc is closed without saving after the reload, so nothing may use this object
            // afterwards.
            FamilyLoader.ReLoad(doc, _doc);
            _doc.Close(false);
        }
    }
}
