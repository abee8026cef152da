/*
 * Rebuilds the work families of a host family for one wall and places the new types in the
 * project. Top and bottom solids are taken from the wall item. Each solid becomes its own
 * free-form family, saved under a numbered temporary name and loaded into the host family opened
 * for editing. For each loaded family, a host type is made that points to it through a shared
 * element parameter. The edited host is then loaded back, old types are removed by Deleter,
 * instances are placed at posPoints, and the ref family is replaced by the reloaded one.
 */
using Autodesk;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.OldInstancesWork;
using static WalEditorAdvanced.Translate.Keys;


namespace WalEditorAdvanced.FamilyWork
{
    
    internal class NewInstanceCreatorHightLevel
    {
        private const BuiltInParameter NestedTypeParameter = (BuiltInParameter)(-1002008);

        public NewInstanceCreatorHightLevel() { }

        public static void Run(Document doc, (Wall, List<Solid>, List<Solid>) item, XYZ posPoints,  ref Family family, out List<FamilyInstance> fiTop, out List<FamilyInstance> fiBottom)
        {
            List<string> lstFST = new List<string>();
            
            List<Family> fmTops, fmBottoms;
            FamilyParameter fp = null;
            var wall_item = item.Item1;

            // Создаем список листов с верхними и нижними плоскостями солидов
            ISolidLocation p2 = new TopSolidLocation();
            var lstTop = p2.GetSolids(item);

            ISolidLocation p1 = new BottomSolidLocation();
            var lstDown = p1.GetSolids(item);

            Document docTemp;
            // GetOutputData opens family as docTemp and loads one work family per solid before the
            // transaction below starts.
            GetOutputData(doc, lstTop, lstDown, ref family, out docTemp, out fmTops, out fmBottoms);
            

            Transaction tr1 = new Transaction(docTemp, T(1581564667));
            Fn.SetSwallowOption(tr1);
            tr1.Start();
            
            // Tops run first, and the returned fp is passed to the bottom call, so both passes
            // share one parameter that is created at most once.
            fp = CreateTypesWorkFamilies(item, posPoints, wall_item, fp, lstFST, p2, docTemp, fmTops);
            fp = CreateTypesWorkFamilies(item, posPoints,wall_item, fp, lstFST, p1, docTemp, fmBottoms);

            tr1.Commit();


            // The edited host goes back into doc before docTemp is closed without saving, and the
            // placements below use the family returned by this reload.
            var loadedFamily = FamilyLoader.ReLoad(doc, docTemp);
            docTemp.Close(false);

            WalEditorAdvanced.OldInstancesWork.Deleter.delFamilyType(doc, loadedFamily);


            // Types are picked by substrings of their names. A name that matches both filters
            // gives an instance in both lists, and each instance is placed in its own transaction.
            fiTop     = lstFST.Where(x => x.Contains(T(1581564871)))                     .Select(name => GetTypeTranstaction(doc, posPoints, name, loadedFamily)).ToList();
            fiBottom  = lstFST.Where(x => x.Contains(T(1581564848)) || !x.Contains(T(1581565005))).Select(name => GetTypeTranstaction(doc, posPoints, name, loadedFamily)).ToList();

            family = loadedFamily;
        }

        private static FamilyParameter CreateTypesWorkFamilies((Wall, List<Solid>, List<Solid>) item, XYZ posPoints, Wall wall_item, FamilyParameter fp, List<string> lstFST, ISolidLocation closure, Document docTemp, List<Family> fm)
        {
            if (fm.Count == 0)
            {
                return fp;
            }

            FamilyTypesOperation.RenamefamilyTypes(docTemp, wall_item.Id?.ToString() + closure.Name);

            for (int i = 0; i < fm.Count; i++)
            {
                // The parameter is resolved only while fp is still null. An existing shared
                // parameter with the translated name is reused; otherwise a non-instance parameter
                // of Generic Model category is added to the Geometry group.
                if (fp == null)
                    if (!docTemp.FamilyManager.Parameters
                        .Cast<FamilyParameter>().Any(x => x.IsShared && x.Definition.Name == T(1581564563)))
                    {
                        fp = docTemp.FamilyManager.AddParameter(
                                             T(1581564563),
                                             GroupTypeId.Geometry,
                                             Category.GetCategory(docTemp, BuiltInCategory.OST_GenericModel),
                                             false
                                             );
                    }
                    else
                    {
                        fp = docTemp.FamilyManager.get_Parameter(T(1581564563));
                    }

                
                // Создаем и активируем новый типоразмер рабочего семейства
                var newFamType = docTemp.FamilyManager.NewType(wall_item.Id?.ToString() + closure.Name + T(1581564633) + i.ToString());
                var newFamTypeName = newFamType.Name;

                lstFST.Add(newFamTypeName);

                docTemp.FamilyManager.CurrentType = newFamType;


                // Загружаем ранее созданное и действующее рабочее семейство.
                // Обновить его параметры до созданного типоразмера
                FamilySymbol fsWork = docTemp.GetElement(fm[i].GetFamilySymbolIds().First()) as FamilySymbol;
                fsWork.Activate();

                // In the current type, fp is set to the Id of the matching work family's type, so
                // each new host type points to one work family.
                docTemp.FamilyManager.Set(fp, fsWork.Id);

                // Создаем экземпляр
                if (item.Item2.Count + item.Item3.Count == i + 1)
                {
                    // An instance is placed only when i + 1 equals the combined count of item's
                    // two solid lists. With 2 tops and 1 bottom that is i = 2, which a pass
                    // reaches only if fm holds at least 3 families.
                    var fi2 = docTemp.FamilyCreate.NewFamilyInstance(posPoints, fsWork, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                    var pInd = fi2.get_Parameter(NestedTypeParameter);
                    pInd.Set(fp.Id);
                }

            }
            FamilyTypesOperation.DeleteFamilyTypes(docTemp, T(1581564817) + wall_item.Id?.ToString() + closure.Name);

            return fp;
        }

        private static void GetOutputData(Document doc, List<Solid> lstTop, List<Solid> lstDown, ref Family family, out Document docTemp, out List<Family> fmTops, out List<Family> fmBottoms)
        {
            // Открывает семейство
            docTemp = doc.EditFamily(family);
            // The counter starts at the largest number found in existing family names and is
            // shared by ref across both calls, so tops and bottoms get consecutive file numbers.
            var tempQnty = GetQunaryWorkFamilies(docTemp);
            fmTops = GetWorkFamilies(docTemp, lstTop, ref tempQnty);
            fmBottoms = GetWorkFamilies(docTemp, lstDown, ref tempQnty);
        }

        private static List<Family> GetWorkFamilies(Document doc, List<Solid> sls, ref int temp )
        {
            List<Family> result = new List<Family>();
            for (int i = 0; i < sls.Count; i++)
            {
                var doc2 = GetFF(sls[i]);
                SaveAsOptions opt = new SaveAsOptions();
                opt.OverwriteExistingFile = true;

                string tempPath = Directory.GetParent(Path.GetDirectoryName(Path.GetTempPath())).FullName;
                tempPath = Path.Combine(tempPath, T(1581564784));
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }

                // Incrementing before naming keeps file numbers above those already in the host:
                // if the largest existing number is 4, the first solid is saved as number 5.
                temp = temp + 1;

                string fileName = T(1581564654) + temp.ToString();
                tempPath = Path.Combine(tempPath, string.Format(T(1581564625), fileName));
                doc2.SaveAs(tempPath, opt);

                Family fm;
                // Only the file numbered 1, which occurs when no existing name yields a number
                // above 0, goes through Load; every later file goes through ReLoad.
                if (temp == 1)
                    fm = FamilyLoader.Load(doc, doc2, string.Empty);
                else
                    fm = FamilyLoader.ReLoad(doc, doc2);
                result.Add(fm);

                doc2.Close(false);
                File.Delete(tempPath);
            }

            return result;
        }

        private static int GetQunaryWorkFamilies(Document doc)
        {
            FilteredElementCollector _col = new FilteredElementCollector(doc);
            IList<Element> elements = _col.OfClass(typeof(Family)).ToElements();

            int temp = 0;

            // The digits of each non-shared family name are joined into one number, ignoring other
            // characters, so "Form12a3" gives 123. The largest such number is returned, or 0 when
            // no name has digits.
            foreach (Family _f in elements.Cast<Family>().Where(x => !x.IsShared))
            {
                string n = _f.Name;
                int t = 0;

                foreach (char c in n)
                {
                    if (char.IsDigit(c))
                    {
                        t = t * 10 + int.Parse(c.ToString());
                    }

                }
                temp = temp > t ? temp : t;
            }

            return temp;
        }
        private static FamilyInstance GetTypeTranstaction(Document dx, XYZ xyz, string family, Family mainFamily)
        {
            FilteredElementCollector _col = new FilteredElementCollector(mainFamily.Document);
            FamilySymbol _fs = _col.OfClass(typeof(FamilySymbol)).WhereElementIsElementType()
                                  .Cast<FamilySymbol>().FirstOrDefault(x => x.Name == family);

            Transaction tr = new Transaction(dx, T(1581564451));

            Fn.SetSwallowOption(tr);
            tr.Start();

            if (!_fs.IsActive) _fs.Activate();
            var fi = dx.Create.NewFamilyInstance(xyz, _fs, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

            tr.Commit();
            
            return fi;
        }
        private static Document GetFF(Solid sol)
        {
            // Each solid gets a fresh family document made from the template at
            // Transmitter.pathToRFT. It holds one free-form element built from that solid, with
            // its visibility parameter set to 1.
            var doc2 = FamilyDocCreator.Create(Transmitter.uiapp, Transmitter.pathToRFT);
            Transaction tr1 = new Transaction(doc2, T(1581564424));
            tr1.Start();
            {
                var fr = FreeFormElement.Create(doc2, sol);
                var par = fr.get_Parameter(BuiltInParameter.IS_VISIBLE_PARAM);
                par.Set(1);
            }
            tr1.Commit();

            return doc2;
        }
    }
}
