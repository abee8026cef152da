/*
 * Holds a point together with a boolean isOnEarth flag, both public fields assigned by the
 * constructor.
 */
#region Namespaces
using Autodesk.Revit.DB;
#endregion
namespace prjUE
{
    public class clXYZEarth
    {
        #region Дипломный проект

        public XYZ p;
        public bool isOnEarth;
        public clXYZEarth(XYZ p, bool isOnEarth)
        {
            this.p = new XYZ();
            this.p = p; this.isOnEarth = isOnEarth;
        }
        #endregion
    }
}
