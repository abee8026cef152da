/*
 * Declares four void operations: Copy between a source and a destination element, a Get and Set
 * pair that each take a document and element ids, and a parameterless ResetDictionary.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.DimentionAndTagsCopierNS
{
    internal interface IDimensionAndTagsCopier
    {
        void Copy ( Element sourceElem , Element destinationElem );
        void ResetDictionary ();
        void GetDimensionFromElements( Document doc , IList<ElementId> ids );
        void SetDimensionsBack ( Document doc , IList<ElementId> ids );
    }
}
