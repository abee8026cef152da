/*
 * Converts a number from a parameter's display unit into Revit internal units, using the older
 * DisplayUnitType property, for versions before 2021.
 */
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB;
using System;

namespace DWGR
{
    public class clConvertBefore2021 : IUnitConvertor
    {
        private Autodesk.Revit.DB.Parameter ha;

        public clConvertBefore2021(Autodesk.Revit.DB.Parameter Param)
        {
            ha = Param;
        }

        public double Convert(double value)
        {
            double result = UnitUtils.ConvertToInternalUnits(value, ha.DisplayUnitType);
            return result;
        }
    }
}
