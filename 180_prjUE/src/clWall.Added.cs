using System;
using Autodesk.Revit.DB;

namespace prjUE
{
    public partial class clWall
    {
        /// <summary>
        /// The centre of the wall's location curve (an arc's or an ellipse's centre; a straight
        /// wall's midpoint), about which the ground samples of a curved wall are ordered by angle.
        /// </summary>
        private XYZ CenterXYZofCrvl
        {
            get
            {
                if (WLC is Arc arc)
                    return arc.Center;
                if (WLC is Ellipse ellipse)
                    return ellipse.Center;
                return (WLC.GetEndPoint(0) + WLC.GetEndPoint(1)) / 2.0;
            }
        }

        /// <summary>
        /// The tangent of an angle, by which samples on an ellipse are ordered.
        /// </summary>
        private static double TGV(double angle)
        {
            return Math.Tan(angle);
        }
    }
}
