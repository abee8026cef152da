/*
 * Holds one visible CAD layer found in one view: the import instance reference, the exported view
 * and the layer's graphic style reference, all set at construction.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS
{
    internal class VisibilityResult
    {
        public Reference ImportInstanceReference { get; }


        public View View { get; }

    
        public Reference GraphicStylereference { get; }

        public VisibilityResult(Reference importInstanceReference, View view, Reference graphicStylereference)
        {
            ImportInstanceReference = importInstanceReference;
            View = view;
            GraphicStylereference = graphicStylereference;
        }
    }
}
