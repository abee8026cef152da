/*
 * Holds the direction signs, with forward set to 1 and backward to -1.
 */
using Autodesk.Revit.DB;
namespace prjUE
{
    public class clFB
    {
        public int ForwardDirection;
        public int BackwardDirection;
        public clFB()
        {
            ForwardDirection = 1;
            BackwardDirection = -1;
        }
    }
}
