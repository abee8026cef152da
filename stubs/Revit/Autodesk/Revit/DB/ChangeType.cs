// Stand-in for the host (Revit API): a kind of change that triggers an updater.
namespace Autodesk.Revit.DB
{
    public class ChangeType
    {
        private ChangeType(string kind, ElementId parameterId)
        {
            Kind = kind;
            ParameterId = parameterId;
        }


        internal ChangeType(string kind) : this(kind, null) { }

        public static ChangeType ConcatenateChangeTypes(ChangeType a, ChangeType b) => new ChangeType(a.Kind + "|" + b.Kind, a.ParameterId ?? b.ParameterId);
        internal static ChangeType GetChangeTypeAny() => new ChangeType("Any", null);
        public static ChangeType GetChangeTypeElementAddition() => new ChangeType("Addition", null);
        public static ChangeType GetChangeTypeElementDeletion() => new ChangeType("Deletion", null);
        public static ChangeType GetChangeTypeGeometry() => new ChangeType("Geometry", null);
        public static ChangeType GetChangeTypeParameter(ElementId parameterId) => new ChangeType("Parameter", parameterId);
        /// <summary>Stand-in only: what the change type is ("Addition", "Parameter", ...).</summary>
        public string Kind { get; }
        /// <summary>Stand-in only: the parameter a parameter change type watches.</summary>
        public ElementId ParameterId { get; }
    }
}
