// Stand-in for the host (Revit API): a field being built in a schema builder.
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class FieldBuilder
    {
        public FieldBuilder(Field field)
        {
            Field = field;
        }
        internal Field Field { get; }
    }
}
