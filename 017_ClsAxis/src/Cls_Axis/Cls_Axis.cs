/*
 * Opens a dialog over the active Revit document as an external command, and rebuilds grids through
 * a chain of helper steps. Grid_modify drives that chain: it fills the shared grid list from one
 * source element id, then for each grid reads its type's parameters, adds a family, opens and
 * edits it, and looks up the resulting family id. The helpers share state through static members
 * of Mdl_Axis such as Ls_Grids and Axis_Cur, so each step relies on the one before it having
 * filled them. Progress and exceptions go to an error log that is closed on every exit.
 */
using System;
using System.Reflection;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

using CheckMulti;
using license;

namespace Cls_Axis
{
    //Revit 외부 명령 실행 정의  : '실행 모드 : 매뉴얼 transaction'
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]


    //INTERFACE 개체 정의//
    public class Cls_Axis : IExternalCommand
    {
        //Class 개체 생성//
        public Cls_Axis()
        {
        }

        public Result Execute(ExternalCommandData ECD_Rvt, ref string message, ElementSet elements)
        {
            // Runs before anything else, so the dialog is reached only after this call returns.
            license.License.fastCheck(Assembly.GetExecutingAssembly().Location + ResourceStrings.GetString(23838));

            Result Result_Rvt = Result.Failed; 

            //리본>Axis Setup.dll 위치 읽어야 됨!//
            String Target_Full_Path = Assembly.GetExecutingAssembly().Location;
            //CheckMulti License Check//     
            CheckMulti.clCheck Check_Mlt_Rvt = new CheckMulti.clCheck(ECD_Rvt.Application, Target_Full_Path);

            Document Document_Rvt = ECD_Rvt.Application.ActiveUIDocument.Document;
            UIApplication UIApp_Rvt = ECD_Rvt.Application;

            Frm_Test Frm_TestInstance;

            Frm_TestInstance = new Frm_Test(Document_Rvt, UIApp_Rvt);

            // ShowDialog blocks until the form closes, so the command returns only after the user
            // finishes with it.
            Frm_TestInstance.ShowDialog();

            //form 출력을 통한 실행 방식//

            return Result_Rvt = Result.Succeeded;
        }
        /// <summary>
        /// Opens the same form as Execute but with a document and application passed in directly,
        /// and always returns false.
        /// </summary>
        public bool Debug_Test(Document _Rvt_Doc, UIApplication _Rvt_UIApp)
        {
            Frm_Test Frm_TestInstance;

            Frm_TestInstance = new Frm_Test(_Rvt_Doc, _Rvt_UIApp);

            Frm_TestInstance.ShowDialog();


            return false;
        }

        /// <summary>
        /// Returns true only when the last step run for the last grid reports success, and sets
        /// _ElmId_Mdf only when Family_Get finds a family.
        /// </summary>
        public bool Grid_modify(Document _Rvt_Doc, UIApplication _Rvt_UIApp, ElementId _ElmId_Src, ref ElementId _ElmId_Mdf)
        {
            //Function 정의//
            bool Bl_FncTp = false;
            //Familiy 편집기 OR Exit//
            bool bl_FmlBool = false;

            //Log 초기화//
            String Frmt_Msg = ResourceStrings.GetString(23957);

            // Created before the try block so that the finally block can close it on early returns
            // and on exceptions.
            Cls_ErrorLog.Cls_ErrorLog ErrLog = new Cls_ErrorLog.Cls_ErrorLog(true, Frmt_Msg, Mdl_Axis.ProductName, Mdl_Axis.ProductVersion, false, "");

            //Try ... Catch 문
            try
            {
                Bl_FncTp = Mdl_Axis.Str_DefPath_Set(String.Empty);

                // A return inside the try still runs the finally block, so the log is closed here
                // too.
                if (Bl_FncTp == false) return Bl_FncTp;

                //Printf : Function 성공 여부
                ErrLog.AddMessage(ResourceStrings.GetString(23654), Frmt_Msg + ResourceStrings.GetString(23643));

                // Fills Mdl_Axis.Ls_Grids, which the loop below walks; if this fails, no grid is
                // processed.
                Bl_FncTp = Mdl_Axis.Grids_Fill_byId(_Rvt_Doc, _ElmId_Src);

                if (Bl_FncTp == false) return Bl_FncTp;

                //Family 선택값//
                foreach (Element Element_Grd in Mdl_Axis.Ls_Grids)
                {

                    Mdl_Axis.GridListItem Axis_Fml_Grd = new Mdl_Axis.GridListItem(Element_Grd, _Rvt_Doc);

                    //Axis명칭 확인//
                    Mdl_Axis.Axis_Cur.Ax_Name = Axis_Fml_Grd.Obj_Elm.Name;

                    // Must run before Family_Add and FmlSmb_Name_Get, which read the Axis_Cur
                    // fields this call and the line above set.
                    Bl_FncTp = Mdl_Axis.Grid_Param_Get((GridType)Axis_Fml_Grd.Obj_GrTp, _Rvt_Doc);

                    if (Bl_FncTp == false) return Bl_FncTp;

                    //Printf : Function 성공 여부
                    ErrLog.AddMessage(ResourceStrings.GetString(23586), Frmt_Msg + ResourceStrings.GetString(23643));

                    // Reset for each grid because Family_Add writes it by reference and
                    // Family_Edit reads it; a value left from an earlier grid would carry over.
                    bl_FmlBool = false;
                    Bl_FncTp = Mdl_Axis.Family_Add(_Rvt_Doc, _Rvt_UIApp, Axis_Fml_Grd.Obj_GrTp.Name + ResourceStrings.GetString(23787), ref bl_FmlBool);

                    if (Bl_FncTp == false) return Bl_FncTp;

                    //Printf : Function 성공 여부
                    ErrLog.AddMessage(ResourceStrings.GetString(23799), Frmt_Msg + ResourceStrings.GetString(23643));

                    //Axis Familiy 및 Symbol 호출(문서 편집 모드)//
                    Mdl_Axis.FmlSmb_Name_Get(_Rvt_Doc, Mdl_Axis.Axis_Cur.Ax_Symbol);

                    Document Document_FmlEdt = null;
                    Bl_FncTp = Mdl_Axis.Fml_Edit_byName(_Rvt_Doc, Mdl_Axis.Axis_Cur.Ax_FmlHd_Name, ref Document_FmlEdt);

                    // A failed family edit only skips reading detail curves; the result is
                    // overwritten by Family_Edit below, so the loop goes on.
                    if (Bl_FncTp)
                    {
                        Bl_FncTp = Mdl_Axis.DtlCrv_Get(Document_FmlEdt);
                    }

                    //Printf : Function 성공 여부
                    ErrLog.AddMessage(ResourceStrings.GetString(23721), Frmt_Msg + ResourceStrings.GetString(23643));

                    //Familiy 수정 모드 유무//
                    Bl_FncTp = Mdl_Axis.Family_Edit(_Rvt_Doc, (GridType)Axis_Fml_Grd.Obj_GrTp, bl_FmlBool);

                    if (Bl_FncTp == false) return Bl_FncTp;

                    //Printf : Function 성공 여부
                    ErrLog.AddMessage(ResourceStrings.GetString(23708), Frmt_Msg + ResourceStrings.GetString(23643));

                    ElementId _ElmId_Fml = null;
                    // Looks up the family by Axis_Cur.Ax_AltName; a failed lookup leaves
                    // _ElmId_Mdf unchanged.
                    Bl_FncTp = Mdl_Axis.Family_Get(_Rvt_Doc, ref _ElmId_Fml, Mdl_Axis.Axis_Cur.Ax_AltName);

                    if (Bl_FncTp)
                    {
                        // With several grids, each later successful lookup replaces the id stored
                        // here, so the caller gets the last one.
                        _ElmId_Mdf = _ElmId_Fml;

                        Bl_FncTp = true;
                    }

                    //Printf : Function 성공 여부
                    ErrLog.AddMessage(ResourceStrings.GetString(24434), Frmt_Msg + ResourceStrings.GetString(23643));

                }
            }

            catch (Exception ex)
            {
                //예외 정보 추가//
                ErrLog.AddError(ex, Frmt_Msg + ResourceStrings.GetString(23643));

                Bl_FncTp = false;
            }
            finally
            {
                ErrLog.Close();
            }

            // An exception is logged and swallowed; the method then returns false.
            return Bl_FncTp;
        }
    }
}
