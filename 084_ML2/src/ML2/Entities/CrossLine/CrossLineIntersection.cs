using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ML.Entities.CrossLine
{
    /// <summary>
    /// One crossing of a contour model curve with the section line. Elevation is the Z of Point,
    /// and Parameter is the position on the contour curve.
    /// </summary>
    public class CrossLineIntersection
    {
        public CrossLineIntersection(ModelCurve isogypsum, double elevation, double parameter, XYZ point)
        {
            Isogypsum = isogypsum;
            Elevation = elevation;
            Parameter = parameter;
            Point = point;
        }

        public ModelCurve Isogypsum { get; set; }
        public double Elevation { get; set; }
        public double Parameter { get; set; }
        public XYZ Point { get; set; }

        /// <summary>
        /// The element the crossed contour was made from (its "_anyId", as the cross line storage keeps it),
        /// or the invalid id for a contour drawn by hand.
        /// </summary>
        public ElementId FloorId
        {
            get
            {
                var schema = Schema.Lookup(new Guid("C7F7A391-3E2A-44B5-9C61-C901B5ED9861"));
                var entity = schema == null || Isogypsum == null ? null : Isogypsum.GetEntity(schema);
                return entity == null || !entity.IsValid() ? ElementId.InvalidElementId : entity.Get<ElementId>("_anyId");
            }
        }

        /// <summary>
        /// The crossed contour was made from a floor.
        /// </summary>
        public bool IsFloor() => FloorId != ElementId.InvalidElementId;
    }
}
