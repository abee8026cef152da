/*
 * Converts between Revit's array types and .NET lists, and compares a string parameter without
 * regard to case; the methods don't depend on each other.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Autodesk.Revit.DB;

namespace PluginLib.Utils
{
    public static class RevitExt
    {

        public static CombinableElementArray ToCombinationArray(this List<Element> elements)
        {
            // Elements that aren't CombinableElement are dropped without notice, and the rest keep
            // their order.
            var combinesObjectList = elements.OfType<CombinableElement>().ToList();
            CombinableElementArray combinableElementArray = new CombinableElementArray();
            combinesObjectList.ForEach(e => combinableElementArray.Append(e));
            return combinableElementArray;
        }

        /// <summary>
        /// Flattens the nested curve arrays into one list, keeping the order of arrays and of
        /// curves within each.
        /// </summary>
        public static System.Collections.Generic.List<Curve> ToList(this CurveArrArray arAr)
        {
            List<Curve> curves = new List<Curve>();
            foreach (CurveArray crAr in arAr.CastToList<CurveArray>())
            {
                foreach (Curve crv in crAr)
                {
                    curves.Add(crv);
                }
            }
            return curves;
        }

        /// <summary>
        /// A missing parameter gives false; a non-empty stored string is compared after ToUpper on
        /// both sides, so "abc" matches "ABC"; an empty or null stored string matches only an empty
        /// or null value.
        /// </summary>
        public static bool CheckStringValueParameter(this Element floorType, BuiltInParameter para, string value)
        {
            Parameter p = floorType.get_Parameter(para);
            if (p != null)
            {
                string s = p.AsString();
                if (!string.IsNullOrEmpty(s))
                {
                    if (s.ToUpper().Equals(value.ToUpper()))
                        return true;
                    else
                        return false;
                }
                else if (string.IsNullOrEmpty(value))
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns the first result, or null when the array is empty.
        /// </summary>
        public static IntersectionResult First(this IntersectionResultArray ar)
        {
            foreach (IntersectionResult r in ar)
            {
                return r;
            }
            return null;
        }

        public static List<Reference> ToList(this ReferenceArray ra)
        {
            var c = new List<Reference>();
            foreach (Reference r in ra)
            {
                c.Add(r);
            }
            return c;
        }
        public static ReferenceArray ToReferenceArray(this List<Reference> ra)
        {
            var refarr = new ReferenceArray();
            // OrderByDescending on a bool key puts entries whose key is true first, and because
            // the sort is stable the rest keep their input order.
            foreach (Reference r in ra.OrderByDescending(x => x is PlanarFace))
            {
                refarr.Append(r);
            }
            return refarr;
        }

        /// <summary>
        /// References are appended as they are and elements are wrapped in a new Reference; any
        /// other object is skipped.
        /// </summary>
        public static ReferenceArray ToReferenceArray(this System.Collections.IEnumerable ar)
        {
            var refarr = new ReferenceArray();
            foreach (object r in ar)
            {
                if (r is Reference refr)
                {
                    refarr.Append(refr);
                }
                else if (r is Element elem)
                {
                    refarr.Append(new Reference(elem));
                }
            }
            return refarr;
        }
    }
}
