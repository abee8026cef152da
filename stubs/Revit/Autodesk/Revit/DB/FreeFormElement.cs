// Stand-in for the host (Revit API): a free-form element of a family document, made from a solid.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FreeFormElement : GenericForm
    {
        public static FreeFormElement Create(Document document, Solid solid)
        {
            var element = document.AddElement(new FreeFormElement());
            element.Geometry.Add(solid);
            element.AddParameter(new Parameter(new InternalDefinition("Cutting", BuiltInParameter.ELEMENT_IS_CUTTING), StorageType.Integer)).Set(0);
            element.AddParameter(new Parameter(new InternalDefinition("Visible", BuiltInParameter.IS_VISIBLE_PARAM), StorageType.Integer)).Set(1);
            return element;
        }
    }
}
