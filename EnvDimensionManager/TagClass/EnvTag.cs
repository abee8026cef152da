// The maker's dimension library: a tag read from a view before the element it points at is replaced.
using Autodesk.Revit.DB;

namespace EnvDimensionManager.TagClass
{
    public class EnvTag
    {
        /// <summary>The tag read.</summary>
        public ElementId Id { get; set; }

        public ElementId ViewId { get; set; }

        public ElementId TypeId { get; set; }

        /// <summary>The document it was read from.</summary>
        public Document Document { get; set; }

        public XYZ HeadPosition { get; set; }

        public bool HasLeader { get; set; }

        public TagOrientation Orientation { get; set; }

        /// <summary>The element it pointed at.</summary>
        public ElementPlace Tagged { get; set; }
    }
}
