/*
 * Holds a decimal round-down extension for doubles, plus two private predicates on Revit
 * categories and elements.
 */
using Autodesk.Revit.DB;
using Autodesk.Windows;
using System;

namespace SetProjectBasePoint.Common
{
    public static class Extensions
    {
        private static bool IsVisibleInUICustom(Category cat)
        {
            var ret = cat.IsVisibleInUI;
            return ret;
        }
        public static decimal RoundDown(this double x, int digits)
        {
            // Floors toward negative infinity, so 3.14159 with 2 digits gives 314.159, then 314,
            // then 3.14, while -1.234 with 1 digit gives -1.3.
            decimal number = Convert.ToDecimal(Math.Pow(10, digits));
            var ret = (Math.Floor((decimal)x * number)) / number;
            return ret;
        }

        private static bool IsItInternalOrigin(Element e)
        {
            var ret = e is InternalOrigin;
            return ret;
        }
    }
}
