/*
 * Holds placement options as public fields: the family, the level, a set of flags and the
 * attribute list. Nothing is initialised by the constructor.
 */
#region Using directives
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
#endregion
namespace DWGR
{
    public class clSettings
    {
        public ElementId FamilyId;
        public bool isLocateByBlockCener;
        public bool isRotate;
        public bool isNameAsInstance;
        public bool isZForOffset;
        public ElementId LevelId;
        public List<clAcadAttribute> Attributes;

        public clSettings()
        {
        }
    }

}
