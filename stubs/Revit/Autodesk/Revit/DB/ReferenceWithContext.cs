// Stand-in for the host (Revit API): a reference hit by a ray, with its distance from the ray's origin.
namespace Autodesk.Revit.DB
{
    public class ReferenceWithContext
    {
        private readonly Reference _reference;

        internal ReferenceWithContext(Reference reference, double proximity)
        {
            _reference = reference;
            Proximity = proximity;
        }

        public Reference GetReference() => _reference;

        public bool IsValidObject => true;

        public double Proximity { get; }
    }
}
