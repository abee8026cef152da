/*
 * A Revit external command that is enabled only when the active graphical view is an area, ceiling
 * or engineering plan. Execute runs the license and multi-instance checks, builds the advanced
 * command object, then calls LoadChooseGridFamilies, which fills the shared
 * Mdl_ChooseGrid.Lst_GridType list, hands it to Load_ChooseFamily and logs the result.
 * LoadDefaultFamily loads a family file stored beside the add-in assembly and makes sure a grid
 * type named after Frm_Setting.C.Number exists, with its head tag set to that family's first
 * symbol. EX1_Old chains that loader with a Frm_ChooseFamily dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MultiLan;

namespace Cls_ChooseGrid
{
    /// <summary>
    /// Revitで表示されるコマンドクラス
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class Cls_ChooseGrid : IExternalCommand, IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // The null-conditional covers the case with no open document, which makes the command
            // unavailable.
            View activeView = applicationData.ActiveUIDocument?.ActiveGraphicalView;
            if (activeView == null) return false;
            // Any other view type, such as a floor plan or a section, disables the command.
            return activeView.ViewType == ViewType.AreaPlan || activeView.ViewType == ViewType.CeilingPlan || activeView.ViewType == ViewType.EngineeringPlan;
        }

        public void LoadChooseGridFamilies(UIApplication uiapp, Document doc, bool b)
        {
            Cls_ErrorLog.Cls_ErrorLog c = new Cls_ErrorLog.Cls_ErrorLog(true, Frm_Setting.C.Number, Mdl_ChooseGrid.ProductName, Mdl_ChooseGrid.ProductVersion, false, "");

            // Lst_GridType is read only after Lst_GridType_Fill reports success, since the fill
            // call is what populates that shared list.
            if (Mdl_ChooseGrid.Lst_GridType_Fill(doc))
            {
                List<Element> c1 = Mdl_ChooseGrid.Lst_GridType;

                if (Mdl_ChooseGrid.Load_ChooseFamily(c1, doc, uiapp))
                {
                    // Logs one fewer than the list size, so a list of 5 elements is logged as 4.
                    c.AddMessage(_LogView.b31 + (c1.Count - 1), Frm_Setting.C.Number + _List_GridType_Setting.g02);
                    c.AddMessage(_List_GridType_Setting.g01, Frm_Setting.C.Number + _List_GridType_Setting.g02);
                }
                else
                {
                    // The logger is closed only when the family load fails; on success it stays
                    // open.
                    c.Close();
                }
            }
        }

        public void EX1_Old(Autodesk.Revit.ApplicationServices.Application app, Document doc, bool b)
        {
            Cls_ErrorLog.Cls_ErrorLog c = new Cls_ErrorLog.Cls_ErrorLog(true, Frm_Setting.C.Number, Mdl_ChooseGrid.ProductName, Mdl_ChooseGrid.ProductVersion, false, "");

            LoadDefaultFamily(doc);

            if (!Mdl_ChooseGrid.Lst_GridType_Fill(doc)) return;

            List<Element> c1 = Mdl_ChooseGrid.Lst_GridType;

            c.AddMessage(_List_GridType_Setting.g01, Frm_Setting.C.Number + _List_GridType_Setting.g02);
            c.AddMessage(_LogView.b31 + (c1.Count - 1), Frm_Setting.C.Number + _List_GridType_Setting.g02);

            Frm_ChooseFamily frm = new Frm_ChooseFamily(c1, doc, app, null);
            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The logger is closed when the dialog returns OK but its OkFlag converts to
                // false, and also when the dialog is cancelled.
                if (!Convert.ToBoolean(frm.OkFlag))
                {
                    c.Close();
                }
            }
            else
            {
                c.Close();
            }
        }

        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            // The license check runs first, before any document access or logging.
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Run(revit.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);

            new CheckMulti.clCheck(revit.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);
            new Prj_ChooseGridAdv.ClCGA(revit, message, elements);
            string d = Frm_Setting.C.Number;

            UIDocument uiDocument = revit.Application.ActiveUIDocument;
            Document doc = revit.Application.ActiveUIDocument.Document;
            new Cls_ErrorLog.Cls_ErrorLog(true, d, Mdl_ChooseGrid.ProductName, Mdl_ChooseGrid.ProductVersion, false, "");
            LoadChooseGridFamilies(revit.Application, doc, true);

            return Result.Succeeded;
        }

        public bool LoadDefaultFamily(Document _Doc_Rvt)
        {
            bool b = false;

            Cls_ErrorLog.Cls_ErrorLog c = new Cls_ErrorLog.Cls_ErrorLog(true, Frm_Setting.C.Number, Mdl_ChooseGrid.ProductName, Mdl_ChooseGrid.ProductVersion, false, "");

            try
            {
                string d = System.Reflection.Assembly.GetExecutingAssembly().Location;
                Family lfi = null;
                // Removes the assembly's module file name from its full path to get the add-in
                // folder, then appends the default family file name.
                d = d.Replace(System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.Name, "") + "/" + Cls_ChooseGridAdv.My.Resources.Resource.DefaultFamilyName;

                b = System.IO.File.Exists(d);
                if (b)
                {
                    // Resets the flag, so success is reported only after the grid-type step below
                    // completes.
                    b = false;
                    using (Transaction t_DefFmlImt = new Transaction(_Doc_Rvt, LocalMultiLan.Instance.Translate("テンプレートファミリ ロード")))
                    {
                        t_DefFmlImt.Start();
                        // Revit leaves the out family null when a family of that name is already
                        // loaded, so the lookup below finds the existing family by the file's base
                        // name.
                        _Doc_Rvt.LoadFamily(d, out lfi);
                        t_DefFmlImt.Commit();
                    }

                    if (lfi == null)
                    {
                        string familyName = System.IO.Path.GetFileNameWithoutExtension(d);
                        lfi = new FilteredElementCollector(_Doc_Rvt).OfClass(typeof(Family)).Cast<Family>().FirstOrDefault(f => f.Name == familyName);
                    }

                    c.AddMessage(_List_GridType_Setting.J15, Frm_Setting.C.Number + _List_GridType_Setting.g02);

                    ICollection<Element> gridTypes = new FilteredElementCollector(_Doc_Rvt).OfClass(typeof(GridType)).ToElements();
                    // This returns null when the document has no grid types, but it is used only
                    // in the Count > 0 branch.
                    GridType defaultGridType = (GridType)gridTypes.ElementAtOrDefault(0);
                    GridType newGridType = null;
                    if (gridTypes.Count > 0)
                    {
                        using (Transaction t = new Transaction(_Doc_Rvt, LocalMultiLan.Instance.Translate("パラメータ連携")))
                        {
                            t.Start();
                            // GridType_Get runs inside the transaction; true means a matching grid
                            // type already exists and nothing is created.
                            b = Mdl_ChooseGrid.GridType_Get(_Doc_Rvt, Frm_Setting.C.Number, ref newGridType);

                            if (b)
                            {
                                b = false;
                            }
                            else
                            {
                                // Otherwise the first grid type is duplicated under the
                                // Frm_Setting.C.Number name, and its head tag is pointed at the
                                // first symbol of the loaded family.
                                newGridType = (GridType)defaultGridType.Duplicate(Frm_Setting.C.Number);
                                newGridType.get_Parameter(BuiltInParameter.GRID_HEAD_TAG).Set(lfi.GetFamilySymbolIds().ElementAtOrDefault(0));
                            }
                            t.Commit();
                        }

                        // Reports true whether the grid type was found or created.
                        b = true;
                    }
                    else
                    {
                        // A document with no grid types returns false, because there is nothing to
                        // duplicate.
                        return b;
                    }
                }
                else
                {
                    c.AddMessage(d, Frm_Setting.C.Number + _List_GridType_Setting.g02);
                    c.AddMessage("テンプレートファミリが見つかりません。ファミリ配置でグリッド分割を実行してください。", Frm_Setting.C.Number + _List_GridType_Setting.g02);
                }
            }
            catch (Exception ex)
            {
                // After an exception, the method returns whatever value b held when the exception
                // was thrown.
                c.AddError(ex, Frm_Setting.C.Number + _List_GridType_Setting.g02);
            }

            return b;
        }
    }
}
