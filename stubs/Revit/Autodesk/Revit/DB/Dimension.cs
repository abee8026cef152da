// Stand-in for the host (Revit API): a dimension in a view, measuring between references.
namespace Autodesk.Revit.DB
{
    public class Dimension : Element
    {
        /// <summary>Stand-in only: a dimension of a kind that measures no line (spot, angular).</summary>
        protected Dimension()
        {
            References = new ReferenceArray();
        }

        /// <summary>Stand-in only: a dimension along the line between the references, as Document.Create.NewDimension makes.</summary>
        public Dimension(View view, Line line, ReferenceArray references)
        {
            View = view;
            Curve = line;
            References = references;
        }

        public Curve Curve { get; }

        public FamilyParameter FamilyLabel { get; set; }

        public ReferenceArray References { get; }

        public View View { get; }
    }
}
