/*
 * Converts a number from a parameter's unit into Revit internal units, using the parameter's unit
 * type id (ForgeTypeId), for Revit 2021 and later.
 */
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB;
using System;

namespace DWGR
{
    public class clConvertAfter2021 : IUnitConvertor
    {
        private Autodesk.Revit.DB.Parameter gz;

        public clConvertAfter2021(Autodesk.Revit.DB.Parameter Param)
        {
            gz = Param;
        }

        public double Convert(double value)
        {
            double result = UnitUtils.ConvertToInternalUnits(value, gz.GetUnitTypeId());
            return result;
        }
    }
}
