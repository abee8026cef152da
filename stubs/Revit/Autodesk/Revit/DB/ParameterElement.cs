// Stand-in for the host (Revit API): the element that holds a project or shared parameter's definition in a document.
namespace Autodesk.Revit.DB
{
    public class ParameterElement : Element
    {
        /// <summary>The definition as the document holds it, with this element's id.</summary>
        public InternalDefinition GetDefinition() => new InternalDefinition(Name) { Id = Id };
    }
}
