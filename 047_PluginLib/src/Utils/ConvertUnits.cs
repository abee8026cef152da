/*
 * Extension helpers that turn categories and loosely typed values into ints, convert millimetres
 * to feet, round to a step and turn bounding boxes into outlines.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace PluginLib.Utils
{
    public static class ConvertUnits
    {
        public static int ToInt(this BuiltInCategory? cat)
        {
            if (cat == null)
            {
                return -1;
            }
            return (int)cat;
        }
        /// <summary>
        /// Strings keep only their digits, so "A-12b3" gives 123 and signs are lost; a string that
        /// fails to parse is logged and gives -1, as does any other type.
        /// </summary>
        public static int ToInt(object ob)
        {
            if (ob is int i)
            {
                return i;
            }
            else if (ob is long l)
            {
                return Convert.ToInt32(l);
            }
            else if (ob is string s)
            {
                try
                {
                    var ss = new string(s.Where(c => char.IsDigit(c)).ToArray());

                    return Convert.ToInt32(ss);
                }
                catch (Exception e)
                {
                    Log.LogError(e, "");
                    return -1;
                }
            }
            return -1;
        }
        /// <summary>
        /// Divides by 304.8 millimetres per foot, so 1000 gives about 3.2808.
        /// </summary>
        public static double MmToFt(this int le)
        {
            var r = le / 304.8;

            return r;
        }

        /// <summary>
        /// Rounds to the nearest multiple of rnd: 17.3 with 5 gives 15; Math.Round sends midpoints
        /// to even, so 12.5 with 5 gives 10.
        /// </summary>
        public static double RoundTo(this double len, double rnd)
        {
            var r = Math.Round(len / rnd) * rnd;

            return r;
        }
        public static double RoundTo(this int len, double rnd)
        {
            var r = Math.Round(len / rnd) * rnd;

            return r;
        }

        public static Outline ToOutline(this BoundingBoxXYZ box)
        {
            var o = new Outline(box.Min, box.Max);

            return o;
        }
    }
}
