/*
 * Holds one group of curves and its type tag, which starts as an empty string.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace prjUE
{
    public class clREL
    {
        public string RELType = "";
        public List<Curve> crvs;

        public clREL()
        {
            RELType = "";
            crvs = new List<Curve>();
        }
    }
}
