// Stand-in for the host (Revit API): a dimension in a view, measuring between references.
namespace Autodesk.Revit.DB
{
    public class Dimension : Element
    {
        /// <summary>Stand-in only: a dimension along the line between the references, as Document.Create.NewDimension makes.</summary>
        public Dimension(View view, Line line, ReferenceArray references)
        {
            View = view;
            Curve = line;
            References = references;
        }

        public Curve Curve { get; }

        public ReferenceArray References { get; }

        public View View { get; }
    }
}
