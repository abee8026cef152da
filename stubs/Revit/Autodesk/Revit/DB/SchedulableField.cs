// Stand-in for the host (Revit API): a parameter that a schedule can show as a field.
namespace Autodesk.Revit.DB
{
    public class SchedulableField
    {
        public SchedulableField(ElementId parameterId)
        {
            ParameterId = parameterId;
        }

        public ElementId ParameterId { get; }
    }
}
