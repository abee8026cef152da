// Stand-in for the host (Revit API): what adding a field to a schema builder hands back.
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class FieldBuilder
    {
        internal FieldBuilder(Field field)
        {
            Field = field;
        }

        internal Field Field { get; }
    }
}
