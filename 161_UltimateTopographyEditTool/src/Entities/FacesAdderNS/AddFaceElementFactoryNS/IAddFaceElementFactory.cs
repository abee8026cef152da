/*
 * Declares a factory that builds an AddFaceElement from a Document and a Reference.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS
{
    interface IAddFaceElementFactory
    {
        AddFaceElement Create(Document document, Reference reference);
    }
}
