/*
 * Holds left and right point lists and a height for a void shape. Clone builds a new object from
 * lft.Clone() and rght.Clone() with the same height.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace WalEditorAdvancedData
{
    class VoidGeometryData
    {
        internal List<XYZ> lft = new List<XYZ>();
        internal List<XYZ> rght = new List<XYZ>();
        internal double height;

        public VoidGeometryData(List<XYZ> lft, List<XYZ> rght, double height)
        {
            this.lft = lft;
            this.rght = rght;
            this.height = height;
        }
        public VoidGeometryData()
        {

        }

        public VoidGeometryData Clone()
        {
            return new VoidGeometryData(lft.Clone(), rght.Clone(), height);
        }
    }
}
