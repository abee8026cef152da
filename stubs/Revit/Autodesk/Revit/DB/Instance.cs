// Stand-in for the host (Revit API): an element placed with its own transform.
namespace Autodesk.Revit.DB
{
    public class Instance : Element
    {
        /// <summary>The transform that places the instance in the document (the stand-in nests no instances: its own placement).</summary>
        public Transform GetTotalTransform() => GetTransform();

        /// <summary>The transform that places the instance's symbol geometry.</summary>
        public Transform GetTransform() => new Transform(Placement);

        /// <summary>Stand-in only: where the instance is placed (the identity until set).</summary>
        public Transform Placement { get; set; } = Transform.Identity;
    }
}
